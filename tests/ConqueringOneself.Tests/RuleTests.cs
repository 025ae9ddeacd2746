/*
 * Pins the battle, menu, save-file and combat-log rules by running turns through Play.Turn and
 * Combat.HandleTurn and reading HP, MP, selections and Graphics.backlog, where a line's position
 * shows the order the moves acted in. Tests that use the game run inside Play.On and start from
 * Play.Battle or Play.Restart, because the game and its static state are shared. One test writes
 * to Combat's private effects field through reflection, so renaming that field breaks it; the
 * level-up test runs outside Play.On and calls only Attack's static members.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ConqueringOneself;
using Microsoft.Xna.Framework;
using VBXSE;
using Xunit;

namespace ConqueringOneself.Tests
{
    /// <summary>The rules the battles and menus rest on, through the game's own classes.</summary>
    public class RuleTests
    {
        private static Attack A(int id) => new Attack(id);

        private static int Logged(string line) => Graphics.backlog.IndexOf(line);

        [Fact]
        public void TurnOrderFollowsPrioritySkipsTheDeadLoopsThePatternAndStopsCountingOnAKill() => Play.On(main =>
        {
            Play.Battle(main);
            // Move 13 acts before the Demon Lord's Attack, but when both sides Meditate the Demon
            // Lord's is logged first.
            Play.Turn(main, A(13), A(0));
            Assert.True(Logged("Hero uses Instakick!") < Logged("Demon Lord uses Attack!"));
            Graphics.backlog.Clear();
            Play.Turn(main, A(9), A(9));
            Assert.True(Logged("Demon Lord uses Meditate!") < Logged("Hero uses Meditate!"));

            // The pattern wraps: three turns play 9, 1, 9, so Meditate is logged twice and the
            // counter ends at 1, the next move due.
            main.enemyPattern = new List<Attack> { A(9), A(1) };
            main.enemyPtnCounter = 0;
            Graphics.backlog.Clear();
            for (int i = 0; i < 3; i++) Combat.HandleTurn();
            Assert.Equal(2, Graphics.backlog.Count(l => l == "Demon Lord uses Meditate!"));
            Assert.Equal(1, main.enemyPtnCounter);

            Play.Battle(main);
            Play.Turn(main, A(1), A(1));
            // Turn 2 kills the Demon Lord; an extra HandleTurn logs "---TURN 2---" again rather
            // than "---TURN 3---".
            main.enemy.HP = 1;
            Play.Turn(main, A(0), A(1));
            Combat.HandleTurn();
            Assert.Equal(2, Graphics.backlog.Count(l => l == "---TURN 2---"));
            Assert.DoesNotContain("---TURN 3---", Graphics.backlog);

            Play.Battle(main);
            // At 10 HP the hero dies to the Demon Lord's Attack first, so the hero's Attack is
            // never logged.
            main.player.HP = 10;
            Play.Turn(main, A(0), A(0));
            Assert.Equal(-1, Logged("Hero uses Attack!"));
            Assert.Equal(Main.BattleState.Defeat, main.battleState);
        });

        [Fact]
        public void DamageRulesForDefendCountersUnblockableNullifyAndFizzle() => Play.On(main =>
        {
            Play.Battle(main);
            Play.Turn(main, A(0), A(1));
            Assert.Equal(125, main.enemy.HP);
            // The injected "defend" is keyed by the Demon Lord's id; with it, the next Attack
            // takes the Demon Lord from 125 to 100 and leaves the hero untouched.
            var effects = (Dictionary<int, List<string>>)typeof(Combat).GetField("effects", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            effects[main.enemy.id].Add("defend");
            Play.Turn(main, A(0), A(2));
            Assert.Equal(100, main.enemy.HP);
            Assert.Equal(100, main.player.HP);

            // Move 2 with strength 30 answers the Demon Lord's Attack, taking it from 100 to 70
            // without hurting the hero; at its own strength it does nothing against move 11, and
            // the hero falls to 60.
            Attack counter = A(2);
            counter.strength = 30;
            Play.Turn(main, counter, A(0));
            Assert.Equal(70, main.enemy.HP);
            Assert.Equal(100, main.player.HP);
            Play.Turn(main, A(2), A(11));
            Assert.Equal(70, main.enemy.HP);
            Assert.Equal(60, main.player.HP);
            Play.Turn(main, A(6), A(11));
            Assert.Equal(45, main.enemy.HP);
            Play.Turn(main, A(6), A(0));
            Assert.Equal(10, main.player.HP);

            Play.Battle(main);
            Play.Turn(main, A(15), A(1));
            Play.Turn(main, A(15), A(2));
            Assert.Equal(100, main.enemy.HP);
            Assert.Equal(100, main.player.HP);
            // Against Attack, move 8 spares the hero's HP while MP reads 50; against move 15 HP
            // drops by 25 and MP reaches 0.
            Play.Turn(main, A(8), A(0));
            Assert.Equal(100, main.player.HP);
            Assert.Equal(50, main.player.MP);
            Play.Turn(main, A(8), A(15));
            Assert.Equal(75, main.player.HP);
            Assert.Equal(0, main.player.MP);

            // With 10 MP, move 3 deals nothing, MP ends at 0 and the fizzle line is logged.
            main.player.MP = 10;
            Play.Turn(main, A(3), A(1));
            Assert.Equal(100, main.enemy.HP);
            Assert.Equal(0, main.player.MP);
            Assert.Contains("But the spell fizzles due to lack of mana!", Graphics.backlog);
        });

        [Fact]
        public void EffectRulesForDrainBerserkerRestoringRealityAndOneTurnBuffs() => Play.On(main =>
        {
            Play.Battle(main);
            main.player.HP = 50;
            // From 50 HP, move 5 brings the hero to 65 and the Demon Lord to 135; move 7 then
            // costs both sides 50, but against move 2 only the hero loses 25.
            Play.Turn(main, A(5), A(1));
            Assert.Equal(135, main.enemy.HP);
            Assert.Equal(65, main.player.HP);
            Play.Turn(main, A(7), A(1));
            Assert.Equal(85, main.enemy.HP);
            Assert.Equal(15, main.player.HP);
            main.player.HP = 100;
            Play.Turn(main, A(7), A(2));
            Assert.Equal(85, main.enemy.HP);
            Assert.Equal(75, main.player.HP);

            main.player.HP = 95;
            // Move 4 from 95 HP and Meditate from 95 MP both end at exactly 100.
            Play.Turn(main, A(4), A(1));
            Assert.Equal(100, main.player.HP);
            main.player.MP = 95;
            Play.Turn(main, A(9), A(1));
            Assert.Equal(100, main.player.MP);
            // After moves 16 and 17, a plain Defend turn restores HP and MP from 95 to 100; from
            // 50, a turn with the Demon Lord on move 18 and then a Defend turn leave both at 60.
            Play.Turn(main, A(16), A(1));
            Play.Turn(main, A(17), A(1));
            main.player.HP = main.player.MP = 95;
            Play.Turn(main, A(1), A(1));
            Assert.Equal(100, main.player.HP);
            Assert.Equal(100, main.player.MP);
            main.player.HP = main.player.MP = 50;
            Play.Turn(main, A(1), A(18));
            Play.Turn(main, A(1), A(1));
            Assert.Equal(60, main.player.HP);
            Assert.Equal(60, main.player.MP);

            main.enemy.HP = 1000;
            // The Demon Lord buffs while the hero Meditates and is then hit while it only
            // Meditates; the full strength still lands, so Defend (1) followed by Attack (0) takes
            // 1000 to 950.
            foreach ((int buff, int hit, int strength) in new[] { (1, 0, 50), (2, 0, 50), (8, 0, 50), (6, 11, 40) })
            {
                main.player.HP = 100;
                Play.Turn(main, A(9), A(buff));
                Play.Turn(main, A(hit), A(9));
                Assert.Equal(1000 - strength, main.enemy.HP);
                Assert.Equal(100, main.player.HP);
                main.enemy.HP = 1000;
            }
        });

        [Fact]
        public void AWinWithEightMovesForgetsTheMostPickedMove() => Play.On(main =>
        {
            // most picked; a tie forgets the lower index; nothing picked forgets the first; 7 moves forget nothing
            foreach ((int known, int[] picked, int forgotten) in new[] { (8, new[] { 4, 4, 1, 7 }, 4), (8, new[] { 4, 1, 4, 1 }, 1), (8, new int[0], 0), (7, new[] { 4 }, -1) })
            {
                Play.Battle(main);
                // Ids equal positions here; in the first case move 4, picked twice, is forgotten,
                // leaving 0 to 3 and 5 to 7.
                main.player.availableAttacks = Enumerable.Range(0, known).Select(A).ToList();
                main.yourAttacks = picked.Select(A).ToList();
                main.enemyPattern = new List<Attack> { A(1) };
                main.enemy.HP = 1;
                Combat.HandleTurn();
                Assert.Equal(Main.BattleState.Victorious, main.battleState);
                Assert.Equal(Enumerable.Range(0, known).Where(id => id != forgotten), main.player.availableAttacks.Select(a => a.id));
            }
        });

        [Fact]
        public void LevelUpChoicesLeaveOutKnownMovesAndDiffer()
        {
            List<Attack> known = new List<Attack> { A(0), A(5), A(5), A(18) };
            // A second call with a duplicate 5 still lists each of the 16 other ids once, so the
            // list is rebuilt, not appended to.
            Attack.InitializeUnlearned(known);
            Attack.InitializeUnlearned(known);
            Assert.Equal(Enumerable.Range(0, 19).Except(new[] { 0, 5, 18 }), Attack.unlearnedAttacks);
            for (int i = 0; i < 20; i++)
            {
                List<int> offered = Attack.GetMovesToLearn().Select(a => a.id).ToList();
                Assert.Equal(3, offered.Distinct().Count());
                Assert.All(offered, id => Assert.Contains(id, Attack.unlearnedAttacks));
            }
            Attack.InitializeUnlearned(Enumerable.Range(3, 16).Select(A).ToList());
            Assert.Equal(new[] { 0, 1, 2 }, Attack.GetMovesToLearn().Select(a => a.id).OrderBy(id => id));

            // An explanation ends with the move's priority line, and an id equal to
            // NUMBER_OF_ATTACKS gives an empty string.
            Assert.EndsWith("\n(Priority: -10)", Attack.GetExplanation(13));
            Assert.EndsWith("\n(Priority: 9)", Attack.GetExplanation(7));
            Assert.Equal("", Attack.GetExplanation(Attack.NUMBER_OF_ATTACKS));
        }

        [Fact]
        public void SaveFileSkipsLinesWithTwoEqualsAndKeepsMissingSections() => Play.On(main =>
        {
            // The "name=A=B" line is skipped, so the name comes back empty while the level loads;
            // with no move sections the defaults apply.
            Play.Restart(main, "[stat]\nname=A=B\nlevel=5\ntutorial=4\n[end]\n");
            Assert.Equal("", main.player.name);
            Assert.Equal(5, main.level);
            Assert.Equal(new[] { 0, 1, 2 }, main.player.availableAttacks.Select(a => a.id));
            Assert.Equal(new[] { 1, 0 }, main.enemyPattern.Select(a => a.id));
        });

        [Fact]
        public void CombatLogHidesCommandsHurriesTypingAndKeepsEightIcons() => Play.On(main =>
        {
            Play.Restart(main, Play.TUTORIAL_DONE);
            GameTime second = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1));
            // Lines starting with "!" never reach a row; after ten one-second updates "first" and
            // "second" fill the last two rows.
            foreach (string line in new[] { "!icon Attack", "!sound blip", "first", "!victory", "!defeat", "second" })
                Graphics.Msg(line);
            for (int i = 0; i < 10; i++) Graphics.Update(second);
            Assert.Equal(new[] { "first", "second" }, Graphics.mainText.Skip(Graphics.TEXT_MAIN_COUNT - 2).Select(t => t.text));
            Assert.DoesNotContain(Graphics.mainText, t => t.text.StartsWith("!"));

            string longLine = new string('x', 60);
            // One second of typing shows 40 of the 60 characters; hurry-up shows the rest at once,
            // even with no time elapsed.
            Graphics.Msg(longLine);
            Graphics.Update(second);
            Assert.Equal(40, Graphics.mainText[Graphics.TEXT_MAIN_COUNT - 1].text.Length);
            Graphics.hurryUp = true;
            Graphics.Update(new GameTime());
            Assert.Equal(longLine, Graphics.mainText[Graphics.TEXT_MAIN_COUNT - 1].text);

            // After ten more lines, icons holds TEXT_MAIN_COUNT entries rather than one for each
            // line logged.
            for (int i = 0; i < 10; i++) Graphics.Msg("line " + i);
            for (int i = 0; i < 12; i++) Graphics.Update(second);
            Assert.Equal(Graphics.TEXT_MAIN_COUNT, Graphics.icons.Count);

            Graphics.EraseCombatLog();
            Graphics.Update(second);
            Assert.All(Graphics.mainText, t => Assert.Equal("", t.text));
        });

        [Fact]
        public void MenusWrapAndSettingsShowTheirValues() => Play.On(main =>
        {
            Play.Battle(main);
            // Menus wrap both ways: up from 0 gives 2 in the three-move battle list and 5 on the
            // six-item title, and down from 2 gives 0 among the three level-up offers.
            main.MoveSelection(-1);
            Assert.Equal(2, main.selectedItem);
            main.MoveSelection(1);
            Assert.Equal(0, main.selectedItem);

            Play.Restart(main, Play.TUTORIAL_DONE);
            main.MoveSelection(-1);
            Assert.Equal(5, main.selectedItem);
            main.MoveSelection(1);
            Assert.Equal(0, main.selectedItem);

            main.levelUpAttacks = new List<Attack> { A(3), A(4), A(5) };
            main.gameState = Main.GameState.LevelUp;
            main.selectedItem = 2;
            main.MoveSelection(1);
            Assert.Equal(0, main.selectedItem);

            main.menuState = Main.MenuState.Settings;
            Graphics.DisplayTitle();
            Assert.Equal(new[] { "FULLSCREEN: OFF", "ASPECT RATIO: 4:3", "PILLARBOXING: OFF" }, Graphics.title_options.Take(3).Select(t => t.text));
            SpriteEngine.ToggleFullscreen();
            Graphics.ChangeAspectRatio(2);
            Graphics.pillarBox.enabled = true;
            Graphics.DisplayTitle();
            // The second ToggleFullscreen restores windowed mode after the rows have been read, so
            // later tests start windowed.
            SpriteEngine.ToggleFullscreen();
            Assert.Equal(new[] { "FULLSCREEN: ON", "ASPECT RATIO: 16:10", "PILLARBOXING: ON" }, Graphics.title_options.Take(3).Select(t => t.text));
        });
    }
}
