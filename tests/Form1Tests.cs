/*
 * xUnit tests that start Form1 against a throwaway config folder and write character files in
 * advance. They drive the form through key presses, focus loss and timer pumping, then assert on
 * card controls, bar widths, form width and the files the form rewrites. The constructor must set
 * XDG_CONFIG_HOME before any Start call so the form reads this test's folder. Dispose disposes
 * every started form before deleting that folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace DragonHealth.Tests
{
    /// <summary>
    /// Drives the real Form1 under Mono and Xvfb: XDG_CONFIG_HOME (Mono's ApplicationData) points
    /// at a fresh folder per test, and user input goes through Control's protected raisers.
    /// </summary>
    public class Form1Tests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own Guid-named folder.
        /// </summary>
        string home = Path.Combine(Path.GetTempPath(), "dragonhealth-" + Guid.NewGuid().ToString("N"));
        string data;
        List<Form1> forms = new List<Form1>();

        public Form1Tests()
        {
            data = Path.Combine(home, "DragonPack", "HealthData");
            Directory.CreateDirectory(data);
            // This is process-wide and is set before any Form1 exists, so the form resolves its
            // data folder under home.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", home);
        }

        public void Dispose()
        {
            foreach (Form1 f in forms)
            {
                f.Dispose();
            }
            // The forms are disposed first, and the recursive delete also removes any .hd or
            // extra.dat files the form wrote.
            Directory.Delete(home, true);
        }

        void WriteCharacter(string file, string text)
        {
            // "|" stands for a newline, so "Bob|20||15|5|" becomes the lines Bob, 20, an empty
            // Temp, 15 and 5, plus a trailing newline.
            File.WriteAllText(Path.Combine(data, file), text.Replace("|", "\n"));
        }

        string ReadData(string file)
        {
            // This reverses WriteCharacter so assertions use the same notation; only "\n" is
            // mapped.
            return File.ReadAllText(Path.Combine(data, file)).Replace("\n", "|");
        }

        Form1 Start()
        {
            Form1 f = new Form1();
            forms.Add(f);
            f.Show();
            return f;
        }

        static Control Find(Form1 f, string name)
        {
            // Only direct children of the form are searched, and null means no such card exists,
            // which several asserts rely on.
            Control[] found = f.Controls.Find(name, false);
            return found.Length > 0 ? found[0] : null;
        }

        static void Raise(Control c, string raiser, EventArgs e)
        {
            // The protected raiser is looked up on Control and invoked, so the form's handlers run
            // as they would for real input.
            typeof(Control).GetMethod(raiser, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(c, new object[] { e });
        }

        static bool Press(Form1 f, string name, char key)
        {
            KeyPressEventArgs e = new KeyPressEventArgs(key);
            Raise(Find(f, name), "OnKeyPress", e);
            // Handled being true means the form rejected the key.
            return e.Handled;
        }

        static void Type(Form1 f, string name, string text)
        {
            // Setting Text raises no key events; the faked focus loss is what triggers the form's
            // clamp, recalculation and save.
            Find(f, name).Text = text;
            Raise(Find(f, name), "OnLostFocus", EventArgs.Empty);
        }

        static int Width(Form1 f, string name)
        {
            return Find(f, name).Width;
        }

        static void PumpUntil(Func<bool> done)
        {
            Stopwatch watch = Stopwatch.StartNew();
            // Application.DoEvents lets timer ticks run on this thread; polling stops after 5
            // seconds, and the final assert then fails.
            while (!done() && watch.ElapsedMilliseconds < 5000)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            Assert.True(done());
        }

        [Fact]
        public void StartShowsOneCardPerFileOrAPlaceholderExtra()
        {
            Form1 empty = Start();
            Assert.Equal("Extra 1", Find(empty, "p0Name").Text);
            Assert.Null(Find(empty, "p1Name"));

            WriteCharacter("ann.hd", "Ann|30||30|0|");
            WriteCharacter("bob.hd", "Bob|20||15|5|");
            Form1 f = Start();
            // The order of cards loaded from files is not asserted, so the names are sorted first.
            Assert.Equal(new[] { "Ann", "Bob" }, new[] { Find(f, "p0Name").Text, Find(f, "p1Name").Text }.OrderBy(s => s));
            Assert.Null(Find(f, "p2Name"));
            // Two cards give 258 and one gives 132 (see BackgroundKeys), so each card adds 126
            // pixels.
            Assert.Equal(258, f.Width);
        }

        [Fact]
        public void CardShowsFileValuesAndBars()
        {
            WriteCharacter("bob.hd", "Bob|20||15|5|");
            Form1 f = Start();
            Assert.Equal(new[] { "Bob", "20", "", "15", "5" }, new[] { "Name", "Max", "Temp", "Current", "Nonlethal" }.Select(n => Find(f, "p0" + n).Text));
            // With a 112-pixel bar, 84 is 15/20 of 112, and 75 is 10/15 of 112 after rounding
            // 74.67.
            Assert.Equal(84, Width(f, "p0BarHP1"));
            Assert.Equal(112, Width(f, "p0BarHP2"));
            Assert.Equal(75, Width(f, "p0BarNonlethal"));
        }

        [Fact]
        public void LeavingABoxClampsRecalculatesAndRewritesTheFiles()
        {
            WriteCharacter("bob.hd", "Bob|20|25|15|5|");
            Form1 f = Start();
            // Temp 25 is cleared without focus loss, so leaving Current clamps 30 to Max 20 rather
            // than 25.
            Find(f, "p0Temp").Text = "";
            Type(f, "p0Current", "30");
            Assert.Equal("20", Find(f, "p0Current").Text);
            Assert.Equal(112, Width(f, "p0BarHP1"));
            Assert.Equal(84, Width(f, "p0BarNonlethal"));
            Assert.Equal("Bob|20||20|5|", ReadData("bob.hd"));
            // In these tests the first line of extra.dat is the extra count: 0 here, or 1 followed
            // by the extra's four values.
            Assert.Equal("0|", ReadData("extra.dat"));
        }

        [Fact]
        public void BackgroundKeysAddHealAndRemoveExtras()
        {
            WriteCharacter("bob.hd", "Bob|20||15|5|");
            Form1 f = Start();
            Assert.True(Press(f, "panelBack", '+'));
            Assert.Equal("Extra 1", Find(f, "p1Name").Text);
            Assert.Equal(258, f.Width);

            Find(f, "p1Max").Text = "8";
            // '*' is pressed without focus loss on p1Max, yet Max 8 is used, so the heal reads the
            // boxes directly.
            Press(f, "panelBack", '*');
            Assert.Equal("20", Find(f, "p0Current").Text);
            Assert.Equal("8", Find(f, "p1Current").Text);
            Assert.Equal("Bob|20||20|0|", ReadData("bob.hd"));
            Assert.Equal("1|8||8|0|", ReadData("extra.dat"));

            Press(f, "panelBack", '-');
            Assert.Null(Find(f, "p1Name"));
            Assert.Equal(132, f.Width);
        }

        [Fact]
        public void TimerPicksUpFilesAddedChangedAndRemovedOutside()
        {
            WriteCharacter("bob.hd", "Bob|20||15|5|");
            Form1 f = Start();

            WriteCharacter("ann.hd", "Ann|30||30|0|");
            PumpUntil(() => Find(f, "p1Name") != null);

            string bob = Path.Combine(data, "bob.hd");
            WriteCharacter("bob.hd", "Bob|20||7|0|");
            // The write time is pushed 5 seconds ahead so it differs from the time seen at start
            // even with coarse file times.
            File.SetLastWriteTimeUtc(bob, DateTime.UtcNow.AddSeconds(5));
            // Either card may hold Bob because card order is not fixed.
            PumpUntil(() => Find(f, "p0Current").Text == "7" || Find(f, "p1Current").Text == "7");

            File.Delete(Path.Combine(data, "ann.hd"));
            PumpUntil(() => Find(f, "p1Name") == null);
            Assert.Equal("Bob", Find(f, "p0Name").Text);
        }

        [Fact]
        public void ExtrasComeBackFromExtraDatExceptALoneDefaultOne()
        {
            Form1 f = Start();
            Press(f, "panelBack", '+');
            Type(f, "p1Max", "8");
            f.Dispose();

            Form1 again = Start();
            Assert.Equal("Extra 2", Find(again, "p1Name").Text);
            Assert.Equal("8", Find(again, "p1Max").Text);
            Assert.Null(Find(again, "p2Name"));

            // Once only the first extra is left, saving writes zero extras, so a lone default card
            // is not restored.
            Press(again, "panelBack", '-');
            Type(again, "p0Current", "0");
            Assert.Equal("0|", ReadData("extra.dat"));
        }

        [Fact]
        public void BoxesTakeDigitsAndOnlyCurrentTakesAMinus()
        {
            Form1 f = Start();
            foreach (string box in new[] { "p0Max", "p0Temp", "p0Nonlethal" })
            {
                // Max, Temp and Nonlethal reject letters and the minus sign; only Current accepts
                // a minus.
                Assert.True(Press(f, box, 'a'));
                Assert.True(Press(f, box, '-'));
                Assert.False(Press(f, box, '7'));
            }
            Assert.True(Press(f, "p0Current", 'a'));
            Assert.False(Press(f, "p0Current", '-'));
            Assert.False(Press(f, "p0Current", '7'));
        }

        [Theory]
        [InlineData("5-3", "53")]
        [InlineData("--5", "-5")]
        [InlineData("-", "0")]
        [InlineData("", "0")]
        public void TypedTextIsRepaired(string typed, string repaired)
        {
            // Max 100 keeps clamping out of the way: "5-3" loses its inner minus, "--5" keeps one
            // leading minus, and "-" or "" become "0".
            WriteCharacter("bob.hd", "Bob|100||50|0|");
            Form1 f = Start();
            Type(f, "p0Current", typed);
            Assert.Equal(repaired, Find(f, "p0Current").Text);
        }

        [Theory]
        [InlineData("10", "15", "10", 112, 112)]
        [InlineData("", "-4", "-4", 0, 67)]
        [InlineData("", "-11", "-11", 0, 0)]
        public void TempReplacesMaxAndTheRedBarDrainsToMinusTen(string temp, string current, string shown, int green, int red)
        {
            WriteCharacter("bob.hd", "Bob|20||20|0|");
            Form1 f = Start();
            Find(f, "p0Temp").Text = temp;
            Type(f, "p0Current", current);
            Assert.Equal(shown, Find(f, "p0Current").Text);
            Assert.Equal(green, Width(f, "p0BarHP1"));
            Assert.Equal(red, Width(f, "p0BarHP2"));
        }

        [Fact]
        public void MinusKeepsTheLastCardWhenThereIsNoCharacter()
        {
            Form1 f = Start();
            // With no character files, '-' leaves the single placeholder card in place.
            Press(f, "panelBack", '-');
            Assert.Equal("Extra 1", Find(f, "p0Name").Text);
        }
    }
}
