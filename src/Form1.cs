/*
 * Tracks hit points for a row of columns, each column being either a character read from a .hd
 * file in the data folder or an editable "extra" entry stored together in extra.dat. Data lives in
 * two ArrayLists of string arrays, characters first and extras after, and column n of the window
 * is built from controls named "p" + n plus a suffix, so list order and control names must stay in
 * step. Edits flow from the text boxes through fixData, calculateData and updateData back into the
 * lists and then to disk. A once-a-second timer rescans the folder and reloads files changed
 * elsewhere, and populateData rewrites every column from the lists after any add or remove.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.IO;

namespace DragonHealth
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Each entry is a string[7]: name, maximum, temporary maximum, current, nonlethal, file
        /// path, and the file's last write time (UTC) as text, which is compared against the file
        /// to detect outside changes.
        /// </summary>
        ArrayList character = new ArrayList();
        /// <summary>
        /// Each entry is a string[4] of maximum, temporary maximum, current and nonlethal; an empty
        /// temporary maximum means none is set. Extras take the columns after all characters.
        /// </summary>
        ArrayList extra = new ArrayList();

        /// <summary>
        /// Folder scanned for *.hd character files and holding extra.dat; Form1_Load creates it if
        /// absent.
        /// </summary>
        string dir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\DragonPack\\HealthData";
        
        #region Form Code

        public Form1()
        {
            InitializeComponent();
        }

        /// <summary>
        /// extra.dat holds an entry count followed by four lines per extra, in the order of the
        /// string[4] fields, and each entry gets its own column through addExtra. A missing file
        /// leaves the list unchanged.
        /// </summary>
        void loadExtraData()
        {
            if (File.Exists(dir + "\\extra.dat"))
            {
                Stream file = File.OpenRead(dir + "\\extra.dat");
                StreamReader read = new StreamReader(file);
                // The file must hold at least 1 + 4 * count lines; with fewer, ReadLine returns
                // null and the Replace call on it throws, and a non-numeric first line throws in
                // Convert.ToInt32.
                int count = Convert.ToInt32(read.ReadLine().Replace("\r\n", ""));
                for (int i = 0; i < count; i++)
                {
                    string[] eX = new string[4] { "", "", "", "" };
                    eX[0] = read.ReadLine().Replace("\r\n", "");
                    eX[1] = read.ReadLine().Replace("\r\n", "");
                    eX[2] = read.ReadLine().Replace("\r\n", "");
                    eX[3] = read.ReadLine().Replace("\r\n", "");
                    addExtra(eX);
                }
                read.Close();
                file.Close();
            }
        }

        /// <summary>
        /// Rewrites extra.dat in the format loadExtraData reads.
        /// </summary>
        void saveExtraData()
        {
            Stream file = File.Create(dir + "\\extra.dat");
            StreamWriter write = new StreamWriter(file);
            // A lone extra still at the default values from addExtra(null) is saved as a count of
            // zero, so the next start loads no extras and Form1_Load recreates the default only if
            // no character exists either.
            if (extra.Count == 1 && ((string[])extra[0])[0] == "0" && ((string[])extra[0])[1] == "" && ((string[])extra[0])[2] == "0" && ((string[])extra[0])[3] == "0")
            {
                write.WriteLine("0");
            }
            else
            {
                write.WriteLine(Convert.ToString(extra.Count));
                for (int i = 0; i < extra.Count; i++)
                {
                    write.WriteLine(((string[])extra[i])[0]);
                    write.WriteLine(((string[])extra[i])[1]);
                    write.WriteLine(((string[])extra[i])[2]);
                    write.WriteLine(((string[])extra[i])[3]);
                }
            }
            write.Close();
            file.Close();
        }

        /// <summary>
        /// Runs at load and on every timer tick to bring the character list in line with the *.hd
        /// files: it adds files not yet listed, drops entries whose file is gone, then has
        /// loadCharacterData reload any whose file changed since it was last read or written here.
        /// </summary>
        void checkCharacterFiles()
        {
            // The paths stored in field 5 come from this same call through addCharacter, so the
            // string comparisons below match like for like.
            string[] files = Directory.GetFiles(dir, "*.hd");

            foreach (string file in files)
            {
                int found = -1;
                for (int i = 0; i < character.Count; i++)
                {
                    if (((string[])character[i])[5] == file)
                    {
                        found = i;
                    }
                }
                if (found == -1)
                {
                    // addCharacter also reads the file and redraws every column for the new entry.
                    addCharacter(file);
                }
            }

            for (int i = 0; i < character.Count; i++)
            {
                bool found = false;
                foreach (string file in files)
                {
                    if (((string[])character[i])[5] == file)
                    {
                        found = true;
                    }
                }
                if (!found)
                {
                    removeCharacter(i);
                }
            }

            for (int i = 0; i < character.Count; i++)
            {
                // Not forced, so only files whose write time is later than the stored one are read
                // again.
                loadCharacterData(i, false);
            }
        }

        #endregion

        #region Logic Code

        /// <summary>
        /// Standard refresh after any change: repair the text, derive bars and clamp values, then
        /// copy the result into the lists. The order matters, since calculateData converts the
        /// texts with Convert.ToInt32 and would throw on an empty field that fixData has not yet
        /// turned into "0", and updateData must run after the clamp to store it.
        /// </summary>
        void updateAll()
        {
            fixData();
            calculateData();
            updateData();
        }

        /// <summary>
        /// Temp is left alone, because an empty temporary maximum is meaningful.
        /// </summary>
        void fixData()
        {
            for (int i = 0; i < character.Count + extra.Count; i++)
            {
                string prefix = "p" + Convert.ToString(i);
                getControlByName(prefix + "Max").Text = repairNumeric(getControlByName(prefix + "Max").Text);
                getControlByName(prefix + "Current").Text = repairNumeric(getControlByName(prefix + "Current").Text);
                getControlByName(prefix + "Nonlethal").Text = repairNumeric(getControlByName(prefix + "Nonlethal").Text);
            }
        }

        /// <summary>
        /// Bars are 112 pixels wide when full. The effective maximum is the temporary maximum when
        /// that field is not empty, otherwise the normal maximum, and Current is clamped down to it
        /// first.
        /// </summary>
        void calculateData()
        {
            for (int i = 0; i < character.Count + extra.Count; i++)
            {
                string prefix = "p" + Convert.ToString(i);

                int maxhp = Convert.ToInt32(getControlByName(prefix + "Max").Text);
                if (getControlByName(prefix + "Temp").Text != "")
                {
                    maxhp = Convert.ToInt32(getControlByName(prefix + "Temp").Text);
                }
                // After this clamp current never exceeds maxhp, so the division below only runs
                // when maxhp is at least 1.
                if (Convert.ToInt32(getControlByName(prefix + "Current").Text) > maxhp)
                {
                    getControlByName(prefix + "Current").Text = Convert.ToString(maxhp);
                }

                int currenthp = Convert.ToInt32(getControlByName(prefix + "Current").Text);

                // Above zero the green bar shows the share left over a full red bar: maximum 40,
                // current 30 gives 112 * 30 / 40 = 84. From 0 down to -10 the green bar is empty
                // and the red bar shrinks toward -10: current -4 gives (6 * 112) / 10 = 67. Below
                // -10 both are empty.
                if (currenthp > 0)
                {
                    getControlByName(prefix + "BarHP1").Width = (112 * currenthp) / maxhp;
                    getControlByName(prefix + "BarHP2").Width = 112;
                }
                else if (currenthp >= -10)
                {
                    getControlByName(prefix + "BarHP1").Width = 0;
                    getControlByName(prefix + "BarHP2").Width = ((currenthp + 10) * 112) / 10;
                }
                else
                {
                    getControlByName(prefix + "BarHP1").Width = 0;
                    getControlByName(prefix + "BarHP2").Width = 0;
                }

                // The nonlethal bar shows how much of current is not covered by nonlethal damage:
                // current 20, nonlethal 5 gives 112 - 28 = 84. Any nonlethal above current,
                // including 0 against a negative current, empties it, and the remaining cases
                // leave it full. The first branch divides only when currenthp is at least
                // nonlethal and so positive.
                int nonlethal = Convert.ToInt32(getControlByName(prefix + "Nonlethal").Text);

                if (nonlethal > 0 && nonlethal <= currenthp)
                {
                    getControlByName(prefix + "BarNonlethal").Width = 112 - ((112 * nonlethal) / currenthp);
                }
                else if (nonlethal > currenthp)
                {
                    getControlByName(prefix + "BarNonlethal").Width = 0;
                }
                else
                {
                    getControlByName(prefix + "BarNonlethal").Width = 112;
                }
            }
        }

        /// <summary>
        /// Copies the text boxes back into the lists, walking columns in the same order
        /// populateData fills them, characters then extras, with c as the column number. Character
        /// names are not copied back; the name box is read-only and filled from the file.
        /// </summary>
        void updateData()
        {
            int c = 0;
            for (int i = 0; i < character.Count; i++)
            {
                string prefix = "p" + Convert.ToString(c);
                ((string[])character[i])[1] = getControlByName(prefix + "Max").Text;
                ((string[])character[i])[2] = getControlByName(prefix + "Temp").Text;
                ((string[])character[i])[3] = getControlByName(prefix + "Current").Text;
                ((string[])character[i])[4] = getControlByName(prefix + "Nonlethal").Text;
                c++;
            }
            for (int i = 0; i < extra.Count; i++)
            {
                string prefix = "p" + Convert.ToString(c);
                ((string[])extra[i])[0] = getControlByName(prefix + "Max").Text;
                ((string[])extra[i])[1] = getControlByName(prefix + "Temp").Text;
                ((string[])extra[i])[2] = getControlByName(prefix + "Current").Text;
                ((string[])extra[i])[3] = getControlByName(prefix + "Nonlethal").Text;
                c++;
            }
        }

        /// <summary>
        /// Fills every column from the lists; needed after any add or remove because a column is
        /// identified by its position, not by its entry. Characters get a read-only maximum, while
        /// extras get the label "Extra n" and an editable one.
        /// </summary>
        void populateData()
        {
            int c = 0;
            for (int i = 0; i < character.Count; i++)
            {
                string prefix = "p" + Convert.ToString(c);
                getControlByName(prefix + "Name").Text = ((string[])character[i])[0];
                getControlByName(prefix + "Max").Text = ((string[])character[i])[1];
                getControlByName(prefix + "Temp").Text = ((string[])character[i])[2];
                getControlByName(prefix + "Current").Text = ((string[])character[i])[3];
                getControlByName(prefix + "Nonlethal").Text = ((string[])character[i])[4];
                setReadOnlyState(true, c);
                c++;
            }
            for (int i = 0; i < extra.Count; i++)
            {
                string prefix = "p" + Convert.ToString(c);
                getControlByName(prefix + "Name").Text = "Extra " + Convert.ToString(i + 1);
                getControlByName(prefix + "Max").Text = ((string[])extra[i])[0];
                getControlByName(prefix + "Temp").Text = ((string[])extra[i])[1];
                getControlByName(prefix + "Current").Text = ((string[])extra[i])[2];
                getControlByName(prefix + "Nonlethal").Text = ((string[])extra[i])[3];
                setReadOnlyState(false, c);
                c++;
            }
        }

        #endregion

        #region Save/Load Code

        /// <summary>
        /// Reads the five data lines of the .hd file into fields 0 to 4 when the file is newer than
        /// the stored time or when forced is set, then refreshes every column. A file that has
        /// disappeared removes the entry instead.
        /// </summary>
        void loadCharacterData(int i, bool forced)
        {
            if (File.Exists(((string[])character[i])[5]))
            {
                DateTime saveTime = Convert.ToDateTime(((string[])character[i])[6]);
                DateTime fileTime;
                // The file time goes through ToString and back, so both sides of the comparison
                // have the same precision as the stored text; the raw DateTime would also carry
                // fractions of a second and always look newer.
                fileTime = Convert.ToDateTime(File.GetLastWriteTimeUtc(((string[])character[i])[5]).ToString());
                if (saveTime.CompareTo(fileTime) < 0 || forced)
                {
                    Stream file = null;
                    try
                    {
                        file = File.OpenRead(((string[])character[i])[5]);
                        StreamReader read = new StreamReader(file);
                        ((string[])character[i])[0] = read.ReadLine().Replace("\r\n", "");
                        ((string[])character[i])[1] = read.ReadLine().Replace("\r\n", "");
                        ((string[])character[i])[2] = read.ReadLine().Replace("\r\n", "");
                        ((string[])character[i])[3] = read.ReadLine().Replace("\r\n", "");
                        ((string[])character[i])[4] = read.ReadLine().Replace("\r\n", "");
                        read.Close();
                        file.Close();
                        ((string[])character[i])[6] = File.GetLastWriteTimeUtc(((string[])character[i])[5]).ToString();
                    }
                    catch
                    {
                        // Any read failure leaves the fields read so far in place and only closes
                        // the stream; the refresh below still runs.
                        if (file != null)
                        {
                            file.Close();
                        }
                    }

                    populateData();
                    updateAll();
                }
            }
            else
            {
                removeCharacter(i);
            }
        }

        /// <summary>
        /// Overwrites an existing .hd file with the five data fields; it never creates one, and a
        /// missing file removes the entry. Storing the new write time afterwards keeps
        /// checkCharacterFiles from treating this save as an outside change and reloading it.
        /// </summary>
        void saveCharacterData(int i)
        {
            if (File.Exists(((string[])character[i])[5]))
            {
                try
                {
                    Stream file = File.Create(((string[])character[i])[5]);
                    StreamWriter write = new StreamWriter(file);
                    write.WriteLine(((string[])character[i])[0]);
                    write.WriteLine(((string[])character[i])[1]);
                    write.WriteLine(((string[])character[i])[2]);
                    write.WriteLine(((string[])character[i])[3]);
                    write.WriteLine(((string[])character[i])[4]);
                    write.Close();
                    file.Close();
                    ((string[])character[i])[6] = File.GetLastWriteTimeUtc(((string[])character[i])[5]).ToString();
                }
                catch { }
            }
            else
            {
                removeCharacter(i);
            }
        }

        #endregion

        #region Control Stuff

        /// <summary>
        /// Builds a 1x1 white panel named panelBack at the top left. It serves as a focus sink:
        /// Enter in a value box and a click on the form move focus here, which fires LostFocus on
        /// the box and with it the refresh and save, and its KeyPress handler takes the '+', '-'
        /// and '*' commands.
        /// </summary>
        void drawPanelBack()
        {
            Panel panelBack = new System.Windows.Forms.Panel();
            panelBack.BackColor = System.Drawing.Color.White;
            panelBack.Location = new System.Drawing.Point(0, 0);
            panelBack.Name = "panelBack";
            panelBack.Size = new System.Drawing.Size(1, 1);
            panelBack.TabIndex = 0;
            panelBack.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.panelBack_KeyPress);
            Controls.Add(panelBack);
        }

        /// <summary>
        /// Adds an entry only for a path that exists and is not already listed. New controls are
        /// appended as the last column and populateData then redraws all columns, so the
        /// character's data lands before the extras even though its controls were created at the
        /// end. Any failure is swallowed.
        /// </summary>
        void addCharacter(string file)
        {
            int found = -1;
            for (int i = 0; i < character.Count; i++)
            {
                if (((string[])character[i])[5] == file)
                {
                    found = i;
                }
            }

            if (File.Exists(file) && found == -1)
            {
                try
                {
                    // Name and values start empty with the current write time stored;
                    // loadCharacterData is forced next so the contents are read anyway.
                    character.Add(new string[7] { "", "", "", "", "", file, File.GetLastWriteTimeUtc(file).ToString() });
                    addControls(character.Count + extra.Count - 1);
                    loadCharacterData(character.Count - 1, true);
                    populateData();
                    updateWidth();
                    updateAll();
                }
                catch { }
            }
        }

        /// <summary>
        /// Disposes the last column's controls rather than column i, because the remaining entries
        /// are redrawn from the lists by position afterwards. If no entry of either kind is left, a
        /// default extra is added so the window keeps one column.
        /// </summary>
        void removeCharacter(int i)
        {
            removeControls(character.Count + extra.Count - 1);
            character.RemoveAt(i);
            if (character.Count + extra.Count == 0)
            {
                addExtra(null);
            }
            populateData();
            updateWidth();
            updateAll();
        }

        /// <summary>
        /// A null eX adds the default extra (maximum 0, no temporary maximum, current 0, nonlethal
        /// 0). Controls are created for the next free column index, which equals the new entry's
        /// position once it is added.
        /// </summary>
        void addExtra(string[] eX)
        {
            addControls(character.Count + extra.Count);
            if (eX != null)
            {
                extra.Add(eX);
            }
            else
            {
                extra.Add(new string[4] { "0", "", "0", "0" });
            }
            populateData();
            updateWidth();
            updateAll();
        }

        /// <summary>
        /// Removes the last extra only while another column would remain: either more than one
        /// extra exists, or at least one character does. With one extra and no characters nothing
        /// happens.
        /// </summary>
        void removeExtra()
        {
            if (extra.Count > 1)
            {
                removeControls(character.Count + extra.Count - 1);
                extra.RemoveAt(extra.Count - 1);
                populateData();
                updateWidth();
                updateAll();
            }
            else if (character.Count > 0 && extra.Count > 0)
            {
                removeControls(character.Count + extra.Count - 1);
                extra.RemoveAt(extra.Count - 1);
                populateData();
                updateWidth();
                updateAll();
            }
        }

        /// <summary>
        /// Creates the eight controls of column i, shifted right by i * 126 pixels: name, maximum,
        /// temporary maximum, current and nonlethal boxes, then three bar panels. Their names, "p"
        /// + i + suffix, are what every other method looks up through getControlByName.
        /// </summary>
        void addControls(int i)
        {
            TextBox controlN = new System.Windows.Forms.TextBox();
            controlN.BackColor = System.Drawing.SystemColors.Window;
            controlN.BorderStyle = System.Windows.Forms.BorderStyle.None;
            controlN.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            controlN.Location = new System.Drawing.Point(6 + i * 126, 6);
            controlN.Margin = new System.Windows.Forms.Padding(4);
            controlN.Name = "p" + Convert.ToString(i) + "Name";
            controlN.ReadOnly = true;
            controlN.Size = new System.Drawing.Size(114, 16);
            controlN.TabIndex = 0;
            controlN.TabStop = false;
            controlN.Text = "";
            controlN.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            toolTipX.SetToolTip(controlN, "Name");
            Controls.Add(controlN);

            TextBox controlM = new System.Windows.Forms.TextBox();
            controlM.BackColor = System.Drawing.SystemColors.Window;
            controlM.BorderStyle = System.Windows.Forms.BorderStyle.None;
            controlM.Font = new System.Drawing.Font("Verdana", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            controlM.Location = new System.Drawing.Point(9 + i * 126, 33);
            controlM.Margin = new System.Windows.Forms.Padding(4);
            controlM.MaxLength = 4;
            controlM.Name = "p" + Convert.ToString(i) + "Max";
            controlM.ReadOnly = true;
            controlM.Size = new System.Drawing.Size(46, 20);
            controlM.TabIndex = 0;
            controlM.TabStop = false;
            controlM.Text = "";
            controlM.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            toolTipX.SetToolTip(controlM, "Maximum Hit Points");
            controlM.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.control_NumericPositive);
            controlM.LostFocus += new System.EventHandler(this.control_LostFocus);
            Controls.Add(controlM);

            TextBox controlT = new System.Windows.Forms.TextBox();
            controlT.BorderStyle = System.Windows.Forms.BorderStyle.None;
            controlT.Font = new System.Drawing.Font("Verdana", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            controlT.Location = new System.Drawing.Point(71 + i * 126, 33);
            controlT.Margin = new System.Windows.Forms.Padding(4);
            controlT.MaxLength = 4;
            controlT.Name = "p" + Convert.ToString(i) + "Temp";
            controlT.Size = new System.Drawing.Size(46, 20);
            controlT.TabIndex = 0;
            controlT.TabStop = false;
            controlT.Text = "";
            controlT.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            toolTipX.SetToolTip(controlT, "Temporary Maximum Hit Points");
            controlT.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.control_NumericPositive);
            controlT.LostFocus += new System.EventHandler(this.control_LostFocus);
            Controls.Add(controlT);

            TextBox controlC = new System.Windows.Forms.TextBox();
            controlC.BorderStyle = System.Windows.Forms.BorderStyle.None;
            controlC.Font = new System.Drawing.Font("Verdana", 20.5F);
            controlC.Location = new System.Drawing.Point(10 + i * 126, 68);
            controlC.Margin = new System.Windows.Forms.Padding(4);
            controlC.MaxLength = 4;
            controlC.Name = "p" + Convert.ToString(i) + "Current";
            controlC.Size = new System.Drawing.Size(106, 34);
            // Current is the only box in the tab order, with index i, so Tab moves through current
            // values column by column.
            controlC.TabIndex = i;
            controlC.TabStop = true;
            controlC.Text = "";
            controlC.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            toolTipX.SetToolTip(controlC, "Current Hit Points");
            // Current uses control_Numeric, which also lets '-' through so hit points can go
            // negative; the other value boxes accept digits only.
            controlC.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.control_Numeric);
            controlC.LostFocus += new System.EventHandler(this.control_LostFocus);
            Controls.Add(controlC);

            TextBox controlO = new System.Windows.Forms.TextBox();
            controlO.BorderStyle = System.Windows.Forms.BorderStyle.None;
            controlO.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            controlO.Location = new System.Drawing.Point(80 + i * 126, 145);
            controlO.Margin = new System.Windows.Forms.Padding(4);
            controlO.MaxLength = 4;
            controlO.Name = "p" + Convert.ToString(i) + "Nonlethal";
            controlO.Size = new System.Drawing.Size(38, 16);
            controlO.TabIndex = 0;
            controlO.TabStop = false;
            controlO.Text = "";
            controlO.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            toolTipX.SetToolTip(controlO, "Nonlethal Damage");
            controlO.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.control_NumericPositive);
            controlO.LostFocus += new System.EventHandler(this.control_LostFocus);
            Controls.Add(controlO);

            // Both HP bars share one position; BarHP1 is added first, so it sits in front of
            // BarHP2 and shows as green over red.
            Panel BarHP1 = new System.Windows.Forms.Panel();
            BarHP1.BackColor = System.Drawing.Color.Lime;
            BarHP1.BackgroundImage = global::DragonHealth.Properties.Resources.HPGreen;
            BarHP1.Location = new System.Drawing.Point(7 + i * 126, 114);
            BarHP1.Name = "p" + Convert.ToString(i) + "BarHP1";
            BarHP1.Size = new System.Drawing.Size(112, 10);
            BarHP1.TabIndex = 0;
            BarHP1.TabStop = false;
            Controls.Add(BarHP1);

            Panel BarHP2 = new System.Windows.Forms.Panel();
            BarHP2.BackColor = System.Drawing.Color.Red;
            BarHP2.BackgroundImage = global::DragonHealth.Properties.Resources.HPRed;
            BarHP2.Location = new System.Drawing.Point(7 + i * 126, 114);
            BarHP2.Name = "p" + Convert.ToString(i) + "BarHP2";
            BarHP2.Size = new System.Drawing.Size(112, 10);
            BarHP2.TabIndex = 0;
            BarHP2.TabStop = false;
            Controls.Add(BarHP2);

            Panel BarNonlethal = new System.Windows.Forms.Panel();
            BarNonlethal.BackColor = System.Drawing.Color.FromArgb(0, 128, 255);
            BarNonlethal.BackgroundImage = global::DragonHealth.Properties.Resources.Nonlethal;
            BarNonlethal.Location = new System.Drawing.Point(7 + i * 126, 130);
            BarNonlethal.Name = "p" + Convert.ToString(i) + "BarNonlethal";
            BarNonlethal.Size = new System.Drawing.Size(112, 6);
            BarNonlethal.TabIndex = 0;
            BarNonlethal.TabStop = false;
            Controls.Add(BarNonlethal);
        }

        /// <summary>
        /// Disposing a control also removes it from the form's Controls, so the names are free
        /// again when a column with this index is created later.
        /// </summary>
        void removeControls(int i)
        {
            string prefix = "p" + Convert.ToString(i);
            getControlByName(prefix + "Name").Dispose();
            getControlByName(prefix + "Max").Dispose();
            getControlByName(prefix + "Temp").Dispose();
            getControlByName(prefix + "Current").Dispose();
            getControlByName(prefix + "Nonlethal").Dispose();
            getControlByName(prefix + "BarHP1").Dispose();
            getControlByName(prefix + "BarHP2").Dispose();
            getControlByName(prefix + "BarNonlethal").Dispose();
        }

        /// <summary>
        /// Only the maximum box changes; the name box stays read-only and the other boxes stay
        /// editable in every column.
        /// </summary>
        void setReadOnlyState(bool b, int i)
        {
            string prefix = "p" + Convert.ToString(i);
            ((TextBox)getControlByName(prefix + "Max")).ReadOnly = b;
        }

        /// <summary>
        /// Each column is 126 pixels wide plus a 6-pixel margin: two columns give 2 * 126 + 6 =
        /// 258.
        /// </summary>
        void updateWidth()
        {
            this.Width = (character.Count + extra.Count) * 126 + 6;
        }

        /// <summary>
        /// Bound to '*': resets every column to full health, meaning the temporary maximum when
        /// set, otherwise the maximum, with nonlethal 0, then refreshes and saves all characters
        /// and extras.
        /// </summary>
        void replenish()
        {
            int c = 0;
            for (int i = 0; i < character.Count; i++)
            {
                string prefix = "p" + Convert.ToString(c);
                if (getControlByName(prefix + "Temp").Text != "")
                {
                    getControlByName(prefix + "Current").Text = getControlByName(prefix + "Temp").Text;
                }
                else
                {
                    getControlByName(prefix + "Current").Text = getControlByName(prefix + "Max").Text;
                }
                getControlByName(prefix + "Nonlethal").Text = "0";
                c++;
            }

            for (int i = 0; i < extra.Count; i++)
            {
                string prefix = "p" + Convert.ToString(c);
                if (getControlByName(prefix + "Temp").Text != "")
                {
                    getControlByName(prefix + "Current").Text = getControlByName(prefix + "Temp").Text;
                }
                else
                {
                    getControlByName(prefix + "Current").Text = getControlByName(prefix + "Max").Text;
                }
                getControlByName(prefix + "Nonlethal").Text = "0";
                c++;
            }

            updateAll();
            for (int i = 0; i < character.Count; i++)
            {
                saveCharacterData(i);
            }
            saveExtraData();
        }

        #endregion

        #region Standard Code

        /// <summary>
        /// Empty text becomes "0", and minus signs are dropped except that a leading one is kept in
        /// front. Examples: "" gives "0", "-" gives "0", "--7" gives "-7", "5-3" gives "53". Other
        /// characters pass through unchanged.
        /// </summary>
        string repairNumeric(string s)
        {
            if (s.Length == 0)
            {
                return "0";
            }

            bool neg = false;
            if (s.Substring(0, 1) == "-")
            {
                neg = true;
            }
            s = s.Replace("-", "");

            if (neg)
            {
                if (s.Length > 0)
                {
                    s = "-" + s;
                }
                else
                {
                    s = "0";
                }
            }

            return s;
        }

        /// <summary>
        /// Searches only the form's direct children, which is where every named control is added;
        /// returns the first match or null.
        /// </summary>
        Control getControlByName(string name)
        {
            Control[] p = Controls.Find(name, false);
            if (p.Count() > 0)
            {
                return p[0];
            }

            return null;
        }

        /// <summary>
        /// Digits and Backspace pass; Enter moves focus to panelBack, which ends the edit and
        /// triggers the LostFocus refresh and save; any other key is swallowed.
        /// </summary>
        void control_NumericPositive(object sender, KeyPressEventArgs e)
        {
            if (Char.IsDigit(e.KeyChar))
            {

            }
            else if (e.KeyChar == (char)Keys.Back)
            {

            }
            else if (e.KeyChar == (char)Keys.Enter)
            {
                getControlByName("panelBack").Focus();
                e.Handled = true;
            }
            else
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Same as control_NumericPositive except that '-' is also allowed; repairNumeric later
        /// keeps only a leading one.
        /// </summary>
        void control_Numeric(object sender, KeyPressEventArgs e)
        {
            if (Char.IsDigit(e.KeyChar))
            {

            }
            else if (e.KeyChar == '-')
            {

            }
            else if (e.KeyChar == (char)Keys.Back)
            {

            }
            else if (e.KeyChar == (char)Keys.Enter)
            {
                getControlByName("panelBack").Focus();
                e.Handled = true;
            }
            else
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Leaving any value box refreshes all columns and writes all data, so edits reach disk
        /// without an explicit save.
        /// </summary>
        void control_LostFocus(object sender, EventArgs e)
        {
            updateAll();
            for (int i = 0; i < character.Count; i++)
            {
                saveCharacterData(i);
            }
            saveExtraData();
        }
        #endregion

        #region Form Events

        /// <summary>
        /// Order matters: panelBack must exist before the Enter and click handlers look it up, the
        /// folder must exist before Directory.GetFiles scans it, and characters load before extras
        /// so extras take the later columns. If neither kind exists, one default extra is added.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            drawPanelBack();
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            checkCharacterFiles();
            loadExtraData();
            if (character.Count + extra.Count == 0)
            {
                addExtra(null);
            }
            // Same three steps as updateAll.
            fixData();
            calculateData();
            updateData();
        }

        private void Form1_Click(object sender, EventArgs e)
        {
            getControlByName("panelBack").Focus();
        }

        /// <summary>
        /// '+' adds an extra column, '-' removes the last one and '*' restores every column to
        /// full; every key is marked handled.
        /// </summary>
        private void panelBack_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '+')
            {
                addExtra(null);
            }
            else if (e.KeyChar == '-')
            {
                removeExtra();
            }
            else if (e.KeyChar == '*')
            {
                replenish();
            }

            e.Handled = true;
        }
        #endregion

        #region Timer Events

        /// <summary>
        /// Fires once a second as set in InitializeComponent, so outside changes to .hd files show
        /// up within about that time.
        /// </summary>
        private void timerUpdate_Tick(object sender, EventArgs e)
        {
            checkCharacterFiles();
        }
        #endregion
    }
}
