/*
 * Turns keyboard state into game actions once per frame. Update keeps the previous and current
 * keyboard snapshots so KeyPressed reports a key only on the frame it goes down. It then
 * dispatches on main.gameState to menu navigation and scrolling, text hurrying, tutorial steps, or
 * name typing. It works through the Main instance stored by Initialize, which must run before the
 * first Update, and writes shared state in Graphics and on the player. Aspect ratio and fullscreen
 * keys are checked after the state switch, whatever the state.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using VBXSE;

namespace ConqueringOneself
{
    public static class Input
    {
        /// <summary>
        /// Null until Initialize runs; every branch of Update dereferences it.
        /// </summary>
        private static Main main;

        public static void Initialize(Main main)
        {
            // get a reference to the main class so that you can access whether or not certain buttons are clicked
            Input.main = main;
        }

        /// <summary>
        /// Starts as the default struct with no keys down, and on each Update takes the previous
        /// newState.
        /// </summary>
        private static KeyboardState oldState;
        /// <summary>
        /// Captured when the class is first touched, so the first Update compares against the
        /// keyboard at that moment rather than an empty state.
        /// </summary>
        private static KeyboardState newState = Keyboard.GetState();

        /// <summary>
        /// Progress through the Y, E, S erase sequence: 0 means nothing typed yet, 1 after Y, 2
        /// after E. It returns to 0 after erasing, or whenever the title screen's settings menu is
        /// not showing.
        /// </summary>
        private static int titleScreenDelete = 0;
        /// <summary>
        /// Milliseconds left before PageUp or PageDown may scroll again; any value at or below
        /// zero, including the starting -1, means scrolling is allowed.
        /// </summary>
        private static float pgUpDownDelay = -1f;
        /// <summary>
        /// Holding PageDown scrolls one line every 200 ms, because the keys are read with IsKeyDown
        /// rather than KeyPressed.
        /// </summary>
        private static float SCROLL_DELAY = 200f;

        // was the key pressed after this frame?
        public static bool KeyPressed(Keys key)
        {
            // True only on the frame the key changes from up to down, so holding a key fires once.
            // Both snapshots come from Update, so calls made before the first Update or outside it
            // see stale state.
            return newState.IsKeyDown(key) && !oldState.IsKeyDown(key);
        }

        // handle keyboard input
        public static void Update(GameTime gameTime)
        {
            // get the keyboard state
            oldState = newState;
            // Must happen before any KeyPressed call in this frame, since KeyPressed reads both
            // fields.
            newState = Keyboard.GetState();

            // handle page up/down delay
            if (pgUpDownDelay > 0)
                pgUpDownDelay -= (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            // handle other other stuff
            switch (main.gameState)
            {
                // handle settings menu; change selection
                case Main.GameState.SelectingMove:
                // The three states share one menu handler; the case labels fall through to the
                // same code.
                case Main.GameState.TitleScreen:
                case Main.GameState.LevelUp:

                    // The else-if chain means only one of Up, Down and Enter acts per frame, in
                    // that order of preference.
                    if (KeyPressed(Keys.Up))
                        main.MoveSelection(-1);
                    else if (KeyPressed(Keys.Down))
                        main.MoveSelection(1);
                    else if (KeyPressed(Keys.Enter))
                        main.Select();

                    // handle erase data option
                    if (main.gameState == Main.GameState.TitleScreen && main.menuState == Main.MenuState.Settings)
                    {
                        // Indexes the settings labels with selectedItem, so the erase sequence
                        // only advances while that entry is highlighted.
                        if (Graphics.SETTINGS_MENU_OPTIONS[main.selectedItem] == "ERASE SAVED DATA")
                        {
                            // Each step needs its own key press, and the else-if chain advances at
                            // most one step per frame. A wrong key does not reset the count; only
                            // leaving the settings menu or finishing the sequence does.
                            if (titleScreenDelete == 0 && KeyPressed(Keys.Y)) // only proceed to erase if they speed through properly
                            {
                                Audio.PlaySound("hit");
                                titleScreenDelete++;
                            }
                            else if (titleScreenDelete == 1 && KeyPressed(Keys.E))
                            {
                                Audio.PlaySound("gethit");
                                titleScreenDelete++;
                            }
                            else if (titleScreenDelete == 2 && KeyPressed(Keys.S))
                            {
                                titleScreenDelete = 0; // just in case they go back to the menu and try again lol
                                main.EraseSavedData();
                            }
                        }
                    }
                    else
                    {
                        // This reset is tied to leaving the title screen's settings menu, not to
                        // moving to another item inside it, so partial progress survives moving
                        // the selection.
                        titleScreenDelete = 0;
                    }

                    // scroll through shit
                    if (main.gameState == Main.GameState.TitleScreen && (Graphics.TITLE_MENU_OPTIONS[main.selectedItem] == "ANALYSIS" || Graphics.TITLE_MENU_OPTIONS[main.selectedItem] == "VIEW HIGH SCORES"))
                    {
                        // Scrolling is throttled by the countdown rather than by key edges, so a
                        // held key repeats.
                        if (pgUpDownDelay <= 0f)
                        {
                            if (newState.IsKeyDown(Keys.PageDown))
                            {
                                // The upper scroll bound is the last index of whichever list is
                                // shown. With an empty list the bound is -1, so scroll cannot
                                // grow.
                                int length = 0;
                                if (Graphics.TITLE_MENU_OPTIONS[main.selectedItem] == "ANALYSIS")
                                    length = main.enemyPattern.Count - 1;
                                else if (Graphics.TITLE_MENU_OPTIONS[main.selectedItem] == "VIEW HIGH SCORES")
                                    length = HighScores.scores.Count - 1;
                                // scroll is one Graphics field shared by both views and is not
                                // reset here, so switching between ANALYSIS and VIEW HIGH SCORES
                                // keeps its value.
                                if (Graphics.scroll < length)
                                    Graphics.scroll++;
                                // The countdown restarts even when scroll is already at its limit,
                                // and DisplayTitle redraws either way.
                                pgUpDownDelay = SCROLL_DELAY;
                                Graphics.DisplayTitle();
                            }
                            else if (newState.IsKeyDown(Keys.PageUp))
                            {
                                if (Graphics.scroll > 0)
                                    Graphics.scroll--;
                                pgUpDownDelay = SCROLL_DELAY;
                                Graphics.DisplayTitle();
                            }
                        }
                    }

                    break;

                case Main.GameState.HandlingText:
                    if (KeyPressed(Keys.Enter))
                    {
                        Graphics.hurryUp = true; // set it to true, but it's gonna reset very quickly after this call
                    }
                    break;

                case Main.GameState.ClickToContinue:
                    if (KeyPressed(Keys.Enter))
                    {
                        // Enter here ends the waiting text through Main, which decides the next
                        // state.
                        main.FinishText();
                    }
                    break;

                case Main.GameState.Tutorial:
                    if (KeyPressed(Keys.Enter))
                    {
                        // The state is incremented before the switch, so each case runs on the
                        // press that brings tutorialState to that value. Case 0 therefore runs
                        // when the state was -1, and reaching 2 matches no case, so that press
                        // only advances the counter.
                        main.tutorialState++;
                        switch (main.tutorialState)
                        {
                            case 0: // intro; go to the next step
                                SpriteEngine.EraseGObject(main.tutorialSprite);
                                Graphics.EraseCombatLog();
                                main.HideAll();
                                main.Newbie();
                                break;
                            case 1: // tutorial; go to the next step
                                SpriteEngine.EraseGObject(main.tutorialSprite);
                                main.StartCombat();
                                break;
                            // Replaces the current tutorial sprite with the explanation sprite,
                            // drawn at depth -2000 and shifted right by the widescreen offset.
                            case 3: // tutorial part 2; speed up the tutoiral!
                                SpriteEngine.EraseGObject(main.tutorialSprite);
                                main.tutorialSprite = SpriteEngine.CreateSprite("explanation", Vector2.Zero);
                                main.tutorialSprite.depth = -2000f;
                                main.tutorialSprite.SetX(Graphics.WIDESCREEN_OFFSET);
                                break;
                            case 4: // tutorial part 2; go to next step
                                SpriteEngine.EraseGObject(main.tutorialSprite);
                                main.GoToTitleScreen();
                                break;
                        }
                    }
                    break;

                case Main.GameState.NameEntry:

                    // alphabet input
                    if (newState.IsKeyDown(Keys.LeftShift) || newState.IsKeyDown(Keys.RightShift)) // uppercase
                    {
                        // Each letter is tested independently rather than with else-if, so several
                        // letters pressed in the same frame are all appended, in alphabetical
                        // order. A Shift key held at that moment makes them uppercase.
                        if (KeyPressed(Keys.A))
                            AppendLetter("A");
                        if (KeyPressed(Keys.B))
                            AppendLetter("B");
                        if (KeyPressed(Keys.C))
                            AppendLetter("C");
                        if (KeyPressed(Keys.D))
                            AppendLetter("D");
                        if (KeyPressed(Keys.E))
                            AppendLetter("E");
                        if (KeyPressed(Keys.F))
                            AppendLetter("F");
                        if (KeyPressed(Keys.G))
                            AppendLetter("G");
                        if (KeyPressed(Keys.H))
                            AppendLetter("H");
                        if (KeyPressed(Keys.I))
                            AppendLetter("I");
                        if (KeyPressed(Keys.J))
                            AppendLetter("J");
                        if (KeyPressed(Keys.K))
                            AppendLetter("K");
                        if (KeyPressed(Keys.L))
                            AppendLetter("L");
                        if (KeyPressed(Keys.M))
                            AppendLetter("M");
                        if (KeyPressed(Keys.N))
                            AppendLetter("N");
                        if (KeyPressed(Keys.O))
                            AppendLetter("O");
                        if (KeyPressed(Keys.P))
                            AppendLetter("P");
                        if (KeyPressed(Keys.Q))
                            AppendLetter("Q");
                        if (KeyPressed(Keys.R))
                            AppendLetter("R");
                        if (KeyPressed(Keys.S))
                            AppendLetter("S");
                        if (KeyPressed(Keys.T))
                            AppendLetter("T");
                        if (KeyPressed(Keys.U))
                            AppendLetter("U");
                        if (KeyPressed(Keys.V))
                            AppendLetter("V");
                        if (KeyPressed(Keys.W))
                            AppendLetter("W");
                        if (KeyPressed(Keys.X))
                            AppendLetter("X");
                        if (KeyPressed(Keys.Y))
                            AppendLetter("Y");
                        if (KeyPressed(Keys.Z))
                            AppendLetter("Z");
                    }
                    else
                    { // lowercase
                        if (KeyPressed(Keys.A))
                            AppendLetter("a");
                        if (KeyPressed(Keys.B))
                            AppendLetter("b");
                        if (KeyPressed(Keys.C))
                            AppendLetter("c");
                        if (KeyPressed(Keys.D))
                            AppendLetter("d");
                        if (KeyPressed(Keys.E))
                            AppendLetter("e");
                        if (KeyPressed(Keys.F))
                            AppendLetter("f");
                        if (KeyPressed(Keys.G))
                            AppendLetter("g");
                        if (KeyPressed(Keys.H))
                            AppendLetter("h");
                        if (KeyPressed(Keys.I))
                            AppendLetter("i");
                        if (KeyPressed(Keys.J))
                            AppendLetter("j");
                        if (KeyPressed(Keys.K))
                            AppendLetter("k");
                        if (KeyPressed(Keys.L))
                            AppendLetter("l");
                        if (KeyPressed(Keys.M))
                            AppendLetter("m");
                        if (KeyPressed(Keys.N))
                            AppendLetter("n");
                        if (KeyPressed(Keys.O))
                            AppendLetter("o");
                        if (KeyPressed(Keys.P))
                            AppendLetter("p");
                        if (KeyPressed(Keys.Q))
                            AppendLetter("q");
                        if (KeyPressed(Keys.R))
                            AppendLetter("r");
                        if (KeyPressed(Keys.S))
                            AppendLetter("s");
                        if (KeyPressed(Keys.T))
                            AppendLetter("t");
                        if (KeyPressed(Keys.U))
                            AppendLetter("u");
                        if (KeyPressed(Keys.V))
                            AppendLetter("v");
                        if (KeyPressed(Keys.W))
                            AppendLetter("w");
                        if (KeyPressed(Keys.X))
                            AppendLetter("x");
                        if (KeyPressed(Keys.Y))
                            AppendLetter("y");
                        if (KeyPressed(Keys.Z))
                            AppendLetter("z");
                    }

                    // misc input
                    if (KeyPressed(Keys.Space))
                        AppendLetter(" ");
                    // Either key removes one character. The blip plays even when the name is
                    // already empty, and the displayed text always ends with an underscore cursor.
                    if (KeyPressed(Keys.Back) || KeyPressed(Keys.Delete)) // remove last letter
                    {
                        Audio.PlaySound("blip");
                        if (main.player.name.Length > 0)
                            main.player.name = main.player.name.Substring(0, main.player.name.Length - 1);
                        main.nameEntryText.text = main.player.name + "_";
                    }

                    // final entering
                    if (KeyPressed(Keys.Enter))
                    {
                        // An empty name keeps the player on this screen. A name made only of
                        // spaces still passes this check.
                        if (main.player.name != "") // if something was typed
                        {
                            Audio.PlaySound("select");
                            SpriteEngine.EraseGObject(main.nameEntryPrompt);
                            SpriteEngine.EraseGObject(main.nameEntryText);
                            // A tutorialState above 3 sends the player to the title screen after
                            // renaming, while a lower state continues into Newbie.
                            if (main.tutorialState > 3) // nice and hackish~
                                main.GoToTitleScreen();
                            else
                                main.Newbie();
                            
                        }
                    }

                    break;
            }

            // change aspect ratio
            if (KeyPressed(Keys.F1))
                Graphics.ChangeAspectRatio(0);
            else if (KeyPressed(Keys.F2))
                Graphics.ChangeAspectRatio(1);
            else if (KeyPressed(Keys.F3))
                Graphics.ChangeAspectRatio(2);

            // toggle fullscreen
            if (KeyPressed(Keys.F) && main.gameState != Main.GameState.NameEntry || KeyPressed(Keys.F4) || (newState.IsKeyDown(Keys.LeftAlt) || newState.IsKeyDown(Keys.RightAlt)) && KeyPressed(Keys.Enter)) 
                SpriteEngine.ToggleFullscreen();
        }

        /// <summary>
        /// Every typed letter and space goes through here, so this is where the name length is
        /// enforced.
        /// </summary>
        public static void AppendLetter(string letter)
        {
            // Caps the name at 25 characters. Past that, keys are ignored silently, with no sound
            // and no change to the display.
            if (main.player.name.Length < 25)
            {
                Audio.PlaySound("blip");
                main.player.name += letter;
                main.nameEntryText.text = main.player.name + "_";
            }
        }
    }
}
