/*
 * Drives the shared Main through Play.On to check what a player sees: starting from a save, name
 * entry, a battle turn, levelling up, the title and settings menus, saving, online scores and
 * audio. Most tests first call Play.Restart or Play.Battle, which rewrite or delete save.dat and
 * reset the fields a new run starts with, because every test shares one game, one working folder
 * and the static Graphics, HighScores and Audio state. The asserts compare exact display strings,
 * so changing a shown text means changing these tests.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using ConqueringOneself;
using Xunit;

namespace ConqueringOneself.Tests
{
    /// <summary>One test a job of the game, through Main as the game joins its parts.</summary>
    public class JobTests
    {
        /// <summary>
        /// With no save the game asks for a name; tutorial=3 keeps the tutorial going, while
        /// tutorial=4 opens the title, loads hp into maxHP and lists the stats in the first title
        /// text.
        /// </summary>
        [Fact]
        public void StartGoesToNameEntryTheTutorialOrTheTitleWithSavedStats() => Play.On(main =>
        {
            Play.Restart(main, null);
            Assert.Equal(Main.GameState.NameEntry, main.gameState);
            Assert.Equal("Hero, enter your name:", main.nameEntryPrompt.text);

            Play.Restart(main, "[stat]\nname=Ann\ntutorial=3\n[end]\n");
            Assert.Equal(Main.GameState.Tutorial, main.gameState);

            Play.Restart(main, "[stat]\nname=Ann\nhp=150\nlevel=3\nvictories=2\ntutorial=4\n[end]\n");
            Assert.Equal(Main.GameState.TitleScreen, main.gameState);
            Assert.Equal(150, main.player.maxHP);
            Assert.Contains("Ann's stats:\nLevel: 3\nHP: 150", Graphics.title_text[0].text);

            // a save cut off before [end] keeps what it holds
            Play.Restart(main, "[stat]\nname=Ann\nhp=175\ntutorial=4\n");
            Assert.Equal(Main.GameState.TitleScreen, main.gameState);
            Assert.Equal(175, main.player.maxHP);
        });

        [Fact]
        public void NameEntryAppendsLettersUpTo25() => Play.On(main =>
        {
            Play.Restart(main, null);
            // Thirty letters are typed, but the name stops at 25 and is shown with "_" after it.
            for (int i = 0; i < 30; i++) Input.AppendLetter("a");
            Assert.Equal(new string('a', 25), main.player.name);
            Assert.Equal(main.player.name + "_", main.nameEntryText.text);
        });

        [Fact]
        public void BattleTurnTypesTheLogUntilClickToContinue() => Play.On(main =>
        {
            Play.Battle(main);
            // Battle leaves the selection on 0 of the starting moves 0, 1 and 2, so one step down
            // picks Defend.
            main.MoveSelection(1);
            main.Select();
            Assert.Equal(Main.GameState.HandlingText, main.gameState);
            // Select starts typing the log; Hurry runs frames until it is done, and FinishText is
            // the key press that returns to move selection.
            Play.Hurry(main);
            Assert.Equal(Main.GameState.ClickToContinue, main.gameState);
            Assert.Contains(Graphics.mainText, t => t.text == "Hero uses Defend!");
            Assert.Equal("(Press any key.)", Graphics.mainText[Graphics.TEXT_MAIN_COUNT - 1].text);
            main.FinishText();
            Assert.Equal(Main.GameState.SelectingMove, main.gameState);

            // past ten moves the list scrolls so that the selected move is on the last row
            main.player.availableAttacks = Enumerable.Range(0, 12).Select(id => new Attack(id)).ToList();
            // Moving up from index 11 selects 10, which the scrolled list draws on its last row.
            main.selectedItem = 11;
            main.MoveSelection(-1);
            Assert.Equal("Thunderstorm", Graphics.moveNames[Graphics.TEXT_MOVELIST_COUNT - 1].text);
            Assert.Equal(Graphics.selectedColor, Graphics.moveNames[Graphics.TEXT_MOVELIST_COUNT - 1].color);
        });

        [Fact]
        public void LevelUpAfterAWinLearnsAChosenMoveAndTeachesTheDemonLord() => Play.On(main =>
        {
            Play.Battle(main);
            // At 1 HP the Demon Lord falls to the Attack at index 0, and FinishText then opens
            // level-up.
            main.enemy.HP = 1;
            main.Select();
            Play.Hurry(main);
            main.FinishText();
            Assert.Equal(Main.GameState.LevelUp, main.gameState);
            // TUTORIAL_DONE sets no hp or mp, so 125 and 105 are the values after one win.
            Assert.Equal(125, main.player.maxHP);
            Assert.Equal(105, main.player.maxMP);
            List<int> offered = main.levelUpAttacks.Select(a => a.id).ToList();
            Assert.Equal(3, offered.Distinct().Count());
            // The offers are three distinct moves, none of them the hero's starting 0 to 2.
            Assert.DoesNotContain(offered, id => id <= 2);
            // The Demon Lord's pattern becomes the one move the hero used in this battle, Attack.
            Assert.Equal(new[] { 0 }, main.enemyPattern.Select(a => a.id));
            main.MoveSelection(1);
            main.Select();
            // The second offer is appended to the hero's moves, the level becomes 2 and the title
            // returns.
            Assert.Equal(offered[1], main.player.availableAttacks.Last().id);
            Assert.Equal(2, main.level);
            Assert.Equal(Main.GameState.TitleScreen, main.gameState);
        });

        [Fact]
        public void TitleAndSettingsShowTextCycleAspectAndEraseKeepingTheId() => Play.On(main =>
        {
            Play.Restart(main, Play.TUTORIAL_DONE);
            main.selectedItem = 5;
            Graphics.DisplayTitle();
            Assert.StartsWith("Press ENTER to abandon", Graphics.title_text[0].text);

            main.selectedItem = 4;
            main.Select();
            Assert.Equal(Main.MenuState.Settings, main.menuState);
            main.selectedItem = 1;
            // Item 1 of Settings steps the aspect ratio from 0, which Restart set: three presses
            // give heights 720, 800 and 600 and wrap back to 0, so 800 goes with ratio 2 (16:10)
            // and 600 with ratio 0 (4:3).
            int[] heights = { 720, 800, 600 };
            foreach (int height in heights)
            {
                main.Select();
                Assert.Equal(height, main.GraphicsDevice.PresentationParameters.BackBufferHeight);
            }
            Assert.Equal(0, Graphics.aspectRatio);

            main.userID = 7;
            main.victories = 3;
            // Erasing keeps only the id in save.dat, resets victories, level and menu, and sends
            // the player back to the tutorial.
            main.EraseSavedData();
            Assert.Equal("[stat]\nid=7\n[end]\n", File.ReadAllText("save.dat"));
            Assert.Equal(Main.GameState.Tutorial, main.gameState);
            Assert.Equal(0, main.victories);
            Assert.Equal(1, main.level);
            Assert.Equal(Main.MenuState.Main, main.menuState);
            Assert.Equal(7, main.userID);
        });

        [Fact]
        public void SaveDataThenLoadGivesBackTheGame() => Play.On(main =>
        {
            Play.Restart(main, Play.TUTORIAL_DONE);
            main.player.maxHP = 181;
            main.level = 6;
            main.losses = 2;
            main.userID = 9;
            // The added move and the two-move pattern check that order survives the round trip.
            main.player.availableAttacks.Add(new Attack(10));
            main.enemyPattern = new List<Attack> { new Attack(3), new Attack(2) };
            main.SaveData();
            Play.Restart(main, File.ReadAllText("save.dat"));
            Assert.Equal("Hero", main.player.name);
            Assert.Equal(181, main.player.maxHP);
            Assert.Equal(6, main.level);
            Assert.Equal(2, main.losses);
            Assert.Equal(9, main.userID);
            Assert.Equal(new[] { 0, 1, 2, 10 }, main.player.availableAttacks.Select(a => a.id));
            Assert.Equal(new[] { 3, 2 }, main.enemyPattern.Select(a => a.id));
        });

        [Fact]
        public void HighScoresGetAnIdSubmitAndListFromTheServer() => Play.On(main =>
        {
            string noServer = HighScores.server;
            HttpListener server = ScoreServer.Program.Start("http://localhost:" + Play.FreePort() + "/");
            try
            {
                HighScores.server = server.Prefixes.First();
                HighScores.SubmitScore(HighScores.GetID(), "Zed", 9);
                Play.Restart(main, "[stat]\nname=Hero\nlevel=4\ntutorial=4\n[end]\n");
                Assert.True(main.userID > 0);
                HighScores.SubmitScore(main.userID, "Hero", 2);
                HighScores.UpdateScores();
                Assert.Equal(new[] { "9 Zed", "4 Hero" }, HighScores.scores.Select(s => s.level + " " + s.name));
                main.selectedItem = 3;
                Graphics.DisplayTitle();
                // Item 3 lists the scores, and the player's own row is drawn in selectedColor.
                Assert.Equal("[2] 4 - Hero", Graphics.title_text[2].text);
                Assert.Equal(Graphics.selectedColor, Graphics.title_text[2].color);
            }
            finally
            {
                server.Stop();
                HighScores.server = noServer;
            }
            // Back on the address Play.On chose, where nothing listens, GetID returns -1 and a
            // restart still reaches the title without an id.
            Assert.Equal(-1, HighScores.GetID());
            Play.Restart(main, Play.TUTORIAL_DONE);
            Assert.Equal(Main.GameState.TitleScreen, main.gameState);
            Assert.Equal(-1, main.userID);
        });

        [Fact]
        public void AudioLoadsMusicAndSoundsUnderBareNames() => Play.On(main =>
        {
            Assert.Equal(new[] { "AllHopeIsLost", "LevelUp", "RuleOfTheDemonLord", "TheFateOfTheWorld", "TheWorldIsSaved" },
                Audio.music.Keys.OrderBy(k => k));
            foreach (string name in new[] { "blip", "select", "hit", "gethit", "forget", "regenerate", "auraeffect", "fizzle", "healing", "counter" })
                Assert.True(Audio.sounds.ContainsKey(name), name);
            // Every move also has a sound keyed by its own name.
            for (int id = 0; id < Attack.NUMBER_OF_ATTACKS; id++)
                Assert.True(Audio.sounds.ContainsKey(new Attack(id).name));
            Audio.PlayMusic("LevelUp");
            Assert.Equal(Microsoft.Xna.Framework.Audio.SoundState.Playing, Audio.currentMusic.State);
        });
    }
}
