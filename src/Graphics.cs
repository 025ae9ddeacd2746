/*
 * Holds the sprites and text objects for the combat screen, the move list, the title menus and the
 * level-up screen. Initialize builds the persistent objects once and hides most of them. The
 * Display/Hide and Show/Hide methods then toggle their enabled flags, or rebuild per-call objects
 * that a matching erase or hide method later removes from the SpriteEngine. Combat text is queued
 * by Msg into backlog. Update takes at most one queued entry per call once the cooldown has
 * passed, scrolls the log up and types the newest line into the last row letter by letter. Entries
 * starting with "!" run music, sound or icon commands instead of printing.
 */
namespace ConqueringOneself {
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    
    using VBXSE;
    using System;
    using System.Collections.Generic;
    
	public static class Graphics {
		
		/// <summary>
		/// Set by Initialize and read by almost every method for selection, player, menu and game
		/// state, so nothing here works before Initialize has run.
		/// </summary>
		public static Main main = null;
		
		/// <summary>
		/// Shared by every menu: unselected entries use textColor and the entry at
		/// main.selectedItem uses selectedColor.
		/// </summary>
		public static Color textColor = Color.White;
		public static Color selectedColor = Color.Red;
		
		//Graphics
		public static Sprite pillarBox;
		public static Sprite demonLord;
		public static Sprite background;
		public static Sprite backgroundOverlay;
		
		/// <summary>
		/// Used both as the x shift of the full-screen art sprites and as the camera offset that
		/// ChangeAspectRatio applies for 16:9.
		/// </summary>
		public static int WIDESCREEN_OFFSET = -133;
		/// <summary>
		/// 0, 1 and 2 stand for 4:3, 16:9 and 16:10. It changes only through ChangeAspectRatio here
		/// and is read by DisplayTitle for the settings text.
		/// </summary>
		public static int aspectRatio = 0;
		
		/// <summary>
		/// Must run once before any other method, because every list and sprite field below is null
		/// until it does. The layout fields it reads have initializers, so they already hold their
		/// values even though they are declared further down.
		/// </summary>
		public static void Initialize(Main main) {
			Graphics.main = main;
			
			SpriteEngine.unlockGTextPositions = true;
			
			//Moves
			moveNames = new List<GText>();
			
			pillarBox = SpriteEngine.CreateSprite("blackbars", Vector2.Zero);
			pillarBox.SetX(WIDESCREEN_OFFSET);
			// Lower depth sits in front in this file's layering: backgrounds use 5000 and each
			// text sits below its box. This extreme value keeps the bars over everything. Its
			// enabled flag also serves as the pillarboxing setting that DisplayTitle reports.
			pillarBox.depth = -100000000;
			pillarBox.enabled = false;
			// The move-list rows are created once, hidden, and reused by DisplayMoves; row i sits
			// at TEXT_MOVELIST_Y + 20*i, so row 3 is at y 460.
			for(int i = 0; i < TEXT_MOVELIST_COUNT; i++) {
				GText newText = SpriteEngine.CreateGText("", TEXT_MOVELIST_X, TEXT_MOVELIST_Y+TEXT_MOVELIST_SPACING*i);
				newText.enabled = false;
				newText.depth = -10;
				moveNames.Add(newText);
			}
			
			moveList = SpriteEngine.CreateSprite("movelist", Vector2.Zero);
			// -9 places the box just behind the move names at -10.
			moveList.depth = -9;
			moveList.enabled = false;
			moveList.SetX(WIDESCREEN_OFFSET);
			
			moveIcons = new List<Sprite>();
			
			//Main
			mainText = new List<GText>();
			
			// Unlike the other rows, the log rows start visible. Row 7 is the one Update types
			// into, at 420 + 7*20 = 560.
			for(int i = 0; i < TEXT_MAIN_COUNT; i++) {
				GText newText = SpriteEngine.CreateGText("", TEXT_MAIN_X, TEXT_MAIN_Y+TEXT_MAIN_SPACING*i);
				newText.depth = -5;
				mainText.Add(newText);
			}
			
			textBox = SpriteEngine.CreateSprite("textbox", Vector2.Zero);
			textBox.depth = -4;
			textBox.SetX(WIDESCREEN_OFFSET);
			
			icons = new List<Sprite>();
			
			demonLord = SpriteEngine.CreateSprite("demonlord", Vector2.Zero);
			demonLord.enabled = false;
			
			background = SpriteEngine.CreateSprite("castle", Vector2.Zero);
			background.depth = 5000;
			background.SetX(WIDESCREEN_OFFSET);
			backgroundOverlay = SpriteEngine.CreateSprite("castleoverlay", Vector2.Zero);
			// The fractional depths slot the stat pieces between the log text (-5) and the stat
			// box (-8): behindStat -5.2, bars -5.3, this overlay -5.4, explanation box -5.5.
			backgroundOverlay.depth = -5.4f;
			backgroundOverlay.SetX(WIDESCREEN_OFFSET);
			
			statBox = SpriteEngine.CreateSprite("statbox", Vector2.Zero);
			statBox.depth = -8;
			statBox.SetX(WIDESCREEN_OFFSET);
			
			behindStat = SpriteEngine.CreateSprite("behindstat", Vector2.Zero);
			behindStat.depth = -5.2f;
			
			// Bars start at x 0, which matches a full bar; DisplayMoves slides them by the missing
			// fraction.
			hpBar = SpriteEngine.CreateSprite("hpbar", Vector2.Zero);
			hpBar.depth = -5.3f;
			hpText = SpriteEngine.CreateGText("0/0", TEXT_HP_X, TEXT_HP_Y);
			hpText.depth = -8.5f;
			mpBar = SpriteEngine.CreateSprite("mpbar", Vector2.Zero);
			mpBar.depth = -5.3f;
			mpText = SpriteEngine.CreateGText("0/0", TEXT_MP_X, TEXT_MP_Y);
			mpText.depth = -8.5f;
			
			explanationBox = SpriteEngine.CreateSprite("explanationbox", Vector2.Zero);
			explanationBox.depth = -5.5f;
			explanationBox.SetX(WIDESCREEN_OFFSET);
			explanationText = SpriteEngine.CreateGText("", TEXT_EXPLANATION_X, TEXT_EXPLANATION_Y);
			explanationText.depth = -6;
			
			
			//Title
			title_background = SpriteEngine.CreateSprite("title", Vector2.Zero);
			title_background.depth = 5000;
			title_background.enabled = false;
			title_background.SetX(WIDESCREEN_OFFSET);
			
			title_options = new List<GText>();
			title_text = new List<GText>();
			title_icons = new List<Sprite>();
			
			levelup_background = SpriteEngine.CreateSprite("levelup");
			levelup_background.depth = -20;
			levelup_background.enabled = false;
			levelup_background.SetX(WIDESCREEN_OFFSET);
			
			levelup_text = SpriteEngine.CreateGText("", TEXT_LEVELUP_TEXT_X, TEXT_LEVELUP_TEXT_Y);
			levelup_text.depth = -25;
			levelup_text.enabled = false;
			
			levelup_explanation = SpriteEngine.CreateGText("", TEXT_LUEXPLANATION_X, TEXT_LUEXPLANATION_Y);
			levelup_explanation.depth = -25;
			levelup_explanation.enabled = false;
			
			levelup_options = new List<GText>();
			
			// One row per level-up choice; SetLevelUpAttacks and DisplayLevelUp index other lists
			// by these rows, so those lists must be at least this long.
			for(int i = 0; i < Main.LEVELUP_MOVE_CHOICES; i++) {
				GText newText = SpriteEngine.CreateGText("", TEXT_LEVELUP_MENU_X, TEXT_LEVELUP_MENU_Y+i*TEXT_LEVELUP_MENU_SPACING);
				newText.depth = -30;
				newText.enabled = false;
				levelup_options.Add(newText);
			}
			
			levelup_icons = new List<Sprite>();
			
		}
		
		public static int TEXT_MOVELIST_X = 50;
		public static int TEXT_MOVELIST_Y = 400;
		public static int TEXT_MOVELIST_SPACING = 20;
		public static int TEXT_MOVELIST_COUNT = 10;
		public static List<GText> moveNames;
		public static int ICON_ML_X = 10;
		/// <summary>
		/// Icons sit 5 px below their text row (405 against 400), the same offset used for the log,
		/// title and level-up icons.
		/// </summary>
		public static int ICON_ML_Y = 405;
		public static List<Sprite> moveIcons;
		
		public static Sprite moveList;
		/// <summary>
		/// Needs a non-empty player.availableAttacks and a selectedItem inside it, because the
		/// explanation lookup indexes it directly. A maxHP or maxMP of zero makes the float
		/// division give a non-finite x rather than throwing.
		/// </summary>
		public static void DisplayMoves() {
			// The list scrolls only once the selection passes the first TEXT_MOVELIST_COUNT
			// entries. For example, selectedItem 13 gives offset 4, so rows 0 to 9 show moves 4 to
			// 13, and the selected move is on the last visible row.
			int offset = main.selectedItem;
			
			offset -= TEXT_MOVELIST_COUNT - 1;
			
			if(offset < 0) offset = 0;
			
			for(int i = 0; i < TEXT_MOVELIST_COUNT; i++) {
				// Each row is cleared and un-highlighted first, so rows past the end of the list
				// stay enabled but blank.
				moveNames[i].text = "";
				moveNames[i].color = Graphics.textColor;
				
				if(i+offset < main.player.availableAttacks.Count) {
					moveNames[i].text = main.player.availableAttacks[i+offset].name;
					
					if(i+offset == main.selectedItem) {
						moveNames[i].color = Graphics.selectedColor;
					}
				}
								
				moveNames[i].enabled = true;
			}
			
			moveList.enabled = true;
			
			// An icon is created for each visible row, scrolled like the names, and each call adds
			// a fresh set. HideMoves must therefore run between calls, or icons pile up.
			for(int i = 0; i < TEXT_MOVELIST_COUNT && i+offset < main.player.availableAttacks.Count; i++) {
				Sprite newIcon = GetIcon(main.player.availableAttacks[i+offset].name);
				newIcon.SetPosition(ICON_ML_X, ICON_ML_Y+TEXT_MOVELIST_SPACING*i);
				newIcon.depth = -10;
				moveIcons.Add(newIcon);
			}
			
			// With BAR_HP_LENGTH 300 and 75 of 100 HP the x is 300 - 0.75*300 = 75; full HP gives
			// 0 and zero HP gives 300.
			hpBar.SetX(BAR_HP_LENGTH-(float)main.player.HP/main.player.maxHP*BAR_HP_LENGTH);
			mpBar.SetX(BAR_MP_LENGTH-(float)main.player.MP/main.player.maxMP*BAR_MP_LENGTH);
			hpText.text = main.player.HP + "/" + main.player.maxHP;
			mpText.text = main.player.MP + "/" + main.player.maxMP;
			
			// Uses selectedItem itself, not the scrolled row, so the explanation always matches
			// the highlighted move.
			explanationText.text = Attack.GetExplanation(main.player.availableAttacks[main.selectedItem].id);
			
			statBox.enabled = true;
			behindStat.enabled = true;
			hpBar.enabled = true;
			mpBar.enabled = true;
			hpText.enabled = true;
			mpText.enabled = true;
			explanationBox.enabled = true;
			explanationText.enabled = true;
		}
		/// <summary>
		/// Disables the persistent move-list objects and erases the icons DisplayMoves created.
		/// Clearing the list means a second call only re-disables.
		/// </summary>
		public static void HideMoves() {
			for(int i = 0; i < TEXT_MOVELIST_COUNT; i++) {
				moveNames[i].enabled = false;
			}
			
			moveList.enabled = false;
			
			for(int i = 0; i < moveIcons.Count; i++) {
				if(moveIcons[i] != null) SpriteEngine.EraseGObject(moveIcons[i]);
			}
			
			moveIcons.Clear();
			
			statBox.enabled = false;
			behindStat.enabled = false;
			hpBar.enabled = false;
			mpBar.enabled = false;
			hpText.enabled = false;
			mpText.enabled = false;
			explanationBox.enabled = false;
			explanationText.enabled = false;
		}
		
		public static int TEXT_MAIN_X = 70;
		public static int TEXT_MAIN_Y = 420;
		public static int TEXT_MAIN_SPACING = 20;
		public static int TEXT_MAIN_COUNT = 8;
		public static List<GText> mainText;
		public static int ICON_X = 30;
		public static int ICON_Y = 425;
		public static List<Sprite> icons;
		/// <summary>
		/// Set by an "!icon name" entry, used for the next printed log line, then reset to "" so
		/// later lines get the fallback icon.
		/// </summary>
		public static string nextIcon = "";
		
		public static Sprite textBox;
		/// <summary>
		/// These two only toggle visibility; the log text and icons stay as they are.
		/// </summary>
		public static void DisplayCombatStuff() {
			for(int i = 0; i < TEXT_MAIN_COUNT; i++) {
				mainText[i].enabled = true;
			}
			
			textBox.enabled = true;
		}
		public static void HideCombatStuff() {
			for(int i = 0; i < TEXT_MAIN_COUNT; i++) {
				mainText[i].enabled = false;
			}
			
			textBox.enabled = false;
		}
		/// <summary>
		/// Blanks the rows, erases the log icons and empties printingLine so Update writes nothing
		/// into the last row. Queued backlog entries are kept and will still print.
		/// </summary>
		public static void EraseCombatLog() {
			for(int i = 0; i < TEXT_MAIN_COUNT; i++) {
				mainText[i].text = "";
			}
			
			for(int i = 0; i < icons.Count; i++) {
				if(icons[i] != null) SpriteEngine.EraseGObject(icons[i]);
			}
			
			icons.Clear();
			printingLine = "";
		}
		
		public static void ShowDemonLord() {
			demonLord.enabled = true;
		}
		public static void HideDemonLord() {
			demonLord.enabled = false;
		}
		/// <summary>
		/// The overlay is toggled together with the castle; a "!defeat" entry hides both.
		/// </summary>
		public static void ShowBackground() {
			background.enabled = true;
			backgroundOverlay.enabled = true;
		}
		public static void HideBackground() {
			background.enabled = false;
			backgroundOverlay.enabled = false;
		}
		
		public static Sprite statBox;
		public static Sprite behindStat;
		public static Sprite hpBar;
		public static Sprite mpBar;
		public static GText hpText;
		public static GText mpText;
		/// <summary>
		/// Pixel distance a bar slides between full and empty, used in DisplayMoves.
		/// </summary>
		public static int BAR_HP_LENGTH = 300;
		public static int TEXT_HP_X = 590;
		public static int TEXT_HP_Y = 418;
		public static int BAR_MP_LENGTH = 300;
		public static int TEXT_MP_X = 590;
		public static int TEXT_MP_Y = 445;
		
		public static Sprite explanationBox;
		public static GText explanationText;
		public static int TEXT_EXPLANATION_X = 370;
		public static int TEXT_EXPLANATION_Y = 490;		
		
		/// <summary>
		/// First-in first-out queue filled by Msg; Update removes entries from the front one at a
		/// time.
		/// </summary>
		public static List<string> backlog = new List<string>();
		/// <summary>
		/// The line currently being typed into the last log row; "" means nothing is printing.
		/// </summary>
		public static string printingLine = "";
		
		/// <summary>
		/// At 40 letters per second a 20-letter line takes half a second to type out.
		/// </summary>
		public static float LETTERS_PER_SECOND = 40;
		/// <summary>
		/// Compared with lineCooldown, which adds ElapsedGameTime in milliseconds, so this is a 500
		/// ms pause after a line finishes.
		/// </summary>
		public static float COOLDOWN_BETWEEN_LINES = 500;
		/// <summary>
		/// Fractional count of typed letters; it keeps growing past the line length and Update
		/// clamps it when slicing.
		/// </summary>
		public static float currentLetter = 0;
		/// <summary>
		/// Milliseconds counted since the current line finished typing; reset to 0 whenever a new
		/// text line starts.
		/// </summary>
		public static float lineCooldown = 0;
		/// <summary>
		/// Consumed and cleared by the next Update call.
		/// </summary>
		public static bool hurryUp = false;
		
		//Title
		public static Sprite title_background;
		
		public static int TEXT_TITLE_MENU_X = 80;
		public static int TEXT_TITLE_MENU_Y = 250;
		/// <summary>
		/// Menu entry i is drawn at y 250 + 50*i.
		/// </summary>
		public static int TEXT_TITLE_MENU_SPACING = 50;
		public static List<GText> title_options;
		
		public static int TEXT_TITLE_TEXT_X = 480;
		public static int TEXT_TITLE_TEXT_Y = 280;
		public static int TEXT_TITLE_TEXT_SPACING = 20;
		public static int ICON_TITLE_X = 440;
		public static int ICON_TITLE_Y = 285;
		public static List<GText> title_text;
		public static List<Sprite> title_icons;
		
		/// <summary>
		/// DisplayTitle matches these exact strings in its switch, so renaming an entry means
		/// changing its case label too; the index matches main.selectedItem.
		/// </summary>
		public static string[] TITLE_MENU_OPTIONS = {
			"FIGHT THE DEMON LORD",
			"ANALYSIS",
			"VIEW MOVES",
			"VIEW HIGH SCORES",
			"SETTINGS",
			"EXIT"
		};
		/// <summary>
		/// The $...$ placeholders are filled in by DisplayTitle, and its help panel matches these
		/// entries by prefix or exact text.
		/// </summary>
		public static string[] SETTINGS_MENU_OPTIONS = {
			"FULLSCREEN: $fullscreen$",
			"ASPECT RATIO: $aspectratio$",
			"PILLARBOXING: $pillarboxing$",
			"CHANGE NAME",
			"ERASE SAVED DATA",
			"RETURN TO MAIN MENU"
		};
		
		
		/// <summary>
		/// Index of the first entry drawn in the ANALYSIS, VIEW MOVES and HIGH SCORES lists; it
		/// isn't clamped here, and a value past the end draws only the header.
		/// </summary>
		public static int scroll = 0;
		
		/// <summary>
		/// Rebuilds the whole title screen on every call: earlier per-call objects are erased
		/// first, then the options and the right-hand panel are created again. It has to be called
		/// after every selection or menu change, and selectedItem must index the current menu's
		/// array.
		/// </summary>
		public static void DisplayTitle() {
			title_background.enabled = true;
			
			EraseTitleStuff();
			
			int count = TITLE_MENU_OPTIONS.Length;
			if(main.menuState == Main.MenuState.Settings) count = SETTINGS_MENU_OPTIONS.Length;
			
			for(int i = 0; i < count; i++) {
				GText newOption = SpriteEngine.CreateGText("", TEXT_TITLE_MENU_X, TEXT_TITLE_MENU_Y+i*TEXT_TITLE_MENU_SPACING);
				newOption.depth = -10;
				if(main.menuState == Main.MenuState.Main) newOption.text = TITLE_MENU_OPTIONS[i];
				else if(main.menuState == Main.MenuState.Settings) {
					newOption.text = SETTINGS_MENU_OPTIONS[i];
					// Every replacement is tried on every option, and Replace leaves the text
					// unchanged where the placeholder is absent; an aspectRatio outside 0 to 2
					// leaves the literal placeholder.
					if(aspectRatio == 0) newOption.text = newOption.text.Replace("$aspectratio$", "4:3");
					else if(aspectRatio == 1) newOption.text = newOption.text.Replace("$aspectratio$", "16:9");
					else if(aspectRatio == 2) newOption.text = newOption.text.Replace("$aspectratio$", "16:10");
					if(SpriteEngine.graphics.IsFullScreen) newOption.text = newOption.text.Replace("$fullscreen$", "ON");
					else newOption.text = newOption.text.Replace("$fullscreen$", "OFF");
					// Reports the pillar-box sprite's own enabled flag as the setting.
					if(pillarBox.enabled) newOption.text = newOption.text.Replace("$pillarboxing$", "ON");
					else newOption.text = newOption.text.Replace("$pillarboxing$", "OFF");
				}
				
				if(i == main.selectedItem)
					newOption.color = selectedColor;
				else
					newOption.color = textColor;
				
				title_options.Add(newOption);
			}
			
			if(main.menuState == Main.MenuState.Main) {
				switch(TITLE_MENU_OPTIONS[main.selectedItem]) {
					case "FIGHT THE DEMON LORD":
						// C# scopes this variable to the whole switch block, so the SETTINGS and
						// EXIT cases below assign to it without redeclaring; declaring it again
						// there would not compile.
						GText newText = SpriteEngine.CreateGText("", TEXT_TITLE_TEXT_X, TEXT_TITLE_TEXT_Y);
						newText.depth = -20;
						newText.text = "Press ENTER to fight the\nDemon Lord.\n\n" + main.player.name + "'s stats:\nLevel: " + main.level + "\nHP: " + main.player.maxHP + "\nMP: " + main.player.maxMP
							+ "\n\nYou have defeated the\nDemon Lord " + main.victories + " times, and\nhave been defeated\n" + main.losses + " times.";
						title_text.Add(newText);
						break;
					
					case "ANALYSIS":
						int offset = TEXT_TITLE_TEXT_Y;
						
						int scrollSize = main.enemyPattern.Count-6;
						if(scrollSize < 0) scrollSize = 0;
						
						// The header rises one pixel for each entry beyond six. Integer division
						// makes the spacing term 10, so 4 entries give 280 - (0 - 10) = 290, 10
						// entries give 286 and 20 give 276.
						offset -= (int)Math.Round((float)scrollSize - (TEXT_TITLE_TEXT_SPACING/2));
						
						GText newText2 = SpriteEngine.CreateGText("Enemy attack pattern:", TEXT_TITLE_TEXT_X, offset);
						title_text.Add(newText2);
						
						// Entry i is drawn (i+1-scroll) rows below the header, so the first
						// visible entry is one row under it; every remaining entry is drawn, with
						// no limit on how many.
						for(int i = scroll; i < main.enemyPattern.Count; i++) {
							GText newText3 = SpriteEngine.CreateGText(main.enemyPattern[i].name, TEXT_TITLE_TEXT_X, offset+(i+1-scroll)*TEXT_TITLE_TEXT_SPACING);
							newText3.depth = -20;
							title_text.Add(newText3);
							Sprite newIcon = GetIcon(main.enemyPattern[i].name);
							newIcon.SetPosition(ICON_TITLE_X, offset+5+(i+1-scroll)*TEXT_TITLE_TEXT_SPACING);
							newIcon.depth = -20;
							title_icons.Add(newIcon);
						}
						break;
						
					case "VIEW MOVES":
						int offset1 = TEXT_TITLE_TEXT_Y;
						
						int scrollSize1 = main.player.availableAttacks.Count-6;
						if(scrollSize1 < 0) scrollSize1 = 0;
						
						offset1 -= (int)Math.Round((float)scrollSize1 - (TEXT_TITLE_TEXT_SPACING/2));
						
						GText newText4 = SpriteEngine.CreateGText("Your known moves:", TEXT_TITLE_TEXT_X, offset1);
						title_text.Add(newText4);
						
						for(int i = scroll; i < main.player.availableAttacks.Count; i++) {
							GText newText5 = SpriteEngine.CreateGText(main.player.availableAttacks[i].name, TEXT_TITLE_TEXT_X, offset1+(i+1-scroll)*TEXT_TITLE_TEXT_SPACING);
							newText5.depth = -20;
							title_text.Add(newText5);
							Sprite newIcon = GetIcon(main.player.availableAttacks[i].name);
							newIcon.SetPosition(ICON_TITLE_X, offset1+5+(i+1-scroll)*TEXT_TITLE_TEXT_SPACING);
							newIcon.depth = -20;
							title_icons.Add(newIcon);
						}
						break;
						
					case "VIEW HIGH SCORES":
						int offset2 = TEXT_TITLE_TEXT_Y;
						
						int scrollSize2 = HighScores.scores.Count-6;
						if(scrollSize2 < 0) scrollSize2 = 0;
						
						offset2 -= (int)Math.Round((float)scrollSize2 - (TEXT_TITLE_TEXT_SPACING/2));
						
						GText newText6 = SpriteEngine.CreateGText("Highest levels reached:", TEXT_TITLE_TEXT_X, offset2);
						title_text.Add(newText6);
						
						
						for(int i = scroll; i < HighScores.scores.Count; i++) {
							GText newText7 = SpriteEngine.CreateGText("["+(i+1)+"] " + HighScores.scores[i].level + " - " + HighScores.scores[i].name, TEXT_TITLE_TEXT_X, offset2+(i+1-scroll)*TEXT_TITLE_TEXT_SPACING);
							// Entries whose uid equals main.userID are highlighted, so every score
							// of this user stands out.
							if(HighScores.scores[i].uid == main.userID) {
								newText7.color = selectedColor;
							}else {
								newText7.color = textColor;
							}
							newText7.depth = -20;
							title_text.Add(newText7);
						}
						break;
						
					case "SETTINGS":
						newText = SpriteEngine.CreateGText("", TEXT_TITLE_TEXT_X, TEXT_TITLE_TEXT_Y);
						newText.depth = -20;
						newText.text = "Change graphics settings,\nchange your name or erase\nyour saved data.";
						title_text.Add(newText);
						break;
						
					case "EXIT":
						newText = SpriteEngine.CreateGText("", TEXT_TITLE_TEXT_X, TEXT_TITLE_TEXT_Y);
						newText.depth = -20;
						newText.text = "Press ENTER to abandon your\nmission and give the\nDemon Lord free reign.";
						title_text.Add(newText);
						break;
				}
			}else if(main.menuState == Main.MenuState.Settings) {
				// Reads the raw array entry, so the prefix checks still match after the
				// placeholders are filled in.
				string item = SETTINGS_MENU_OPTIONS[main.selectedItem];
				
				if(item.StartsWith("RETURN")) {
					GText newText = SpriteEngine.CreateGText("", TEXT_TITLE_TEXT_X, TEXT_TITLE_TEXT_Y);
					newText.depth = -20;
					newText.text = "Press ENTER to return to\nthe previous menu.";
					title_text.Add(newText);
				}else if(item.StartsWith("FULLSCREEN")) {
					GText newText = SpriteEngine.CreateGText("", TEXT_TITLE_TEXT_X, TEXT_TITLE_TEXT_Y);
					newText.depth = -20;
					newText.text = "Press ENTER to toggle\nbetween fullscreen and\nwindowed mode.";
					title_text.Add(newText);
				}else if(item.StartsWith("ASPECT")) {
					GText newText = SpriteEngine.CreateGText("", TEXT_TITLE_TEXT_X, TEXT_TITLE_TEXT_Y);
					newText.depth = -20;
					newText.text = "Press ENTER to toggle\nbetween 4:3, 16:9 or 16:10\naspect ratios.";
					title_text.Add(newText);
				}else if(item.StartsWith("PILLARBOX")) {
					GText newText = SpriteEngine.CreateGText("", TEXT_TITLE_TEXT_X, TEXT_TITLE_TEXT_Y);
					newText.depth = -20;
					newText.text = "Pillarboxing adds black\nbars to the sides of the\nscreen when not playing in\na 4:3 aspect ratio.";
					title_text.Add(newText);
				}else if(item == "CHANGE NAME") {
					GText newText = SpriteEngine.CreateGText("", TEXT_TITLE_TEXT_X, TEXT_TITLE_TEXT_Y);
					newText.depth = -20;
					newText.text = "You are currently known as\n"+main.player.name+".\nPress ENTER to change your\nname.";
					title_text.Add(newText);
				}else if(item == "ERASE SAVED DATA") {
					GText newText = SpriteEngine.CreateGText("", TEXT_TITLE_TEXT_X, TEXT_TITLE_TEXT_Y);
					newText.depth = -20;
					newText.text = "Erasing your saved data will\nreset the Demon Lord, but\nwill also reset your\nprogress.\nOnce deleted, your data\ncannot be recovered.\n\nType \'YES\' if you are certain\nyou want to delete your\ndata.";
					title_text.Add(newText);
				}
			}
		}
		/// <summary>
		/// Erases every object created by DisplayTitle and empties the three lists; DisplayTitle
		/// calls it first so that repeated calls don't pile objects up.
		/// </summary>
		public static void EraseTitleStuff() {
			
			for(int i = 0; i < title_options.Count; i++) {
				if(title_options[i] != null) SpriteEngine.EraseGObject(title_options[i]);
			}
			title_options.Clear();
			
			for(int i = 0; i < title_text.Count; i++) {
				if(title_text[i] != null) SpriteEngine.EraseGObject(title_text[i]);
			}
			title_text.Clear();
			
			for(int i = 0; i < title_icons.Count; i++) {
				if(title_icons[i] != null) SpriteEngine.EraseGObject(title_icons[i]);
			}
			title_icons.Clear();
		}
		public static void HideTitle() {
			title_background.enabled = false;
			for(int i = 0; i < title_options.Count; i++) {
				title_options[i].enabled = false;
			}
			
			EraseTitleStuff();
		}
		
		//Level Up
		public static Sprite levelup_background;
		
		public static int TEXT_LEVELUP_MENU_X = 300;
		public static int TEXT_LEVELUP_MENU_Y = 250;
		public static int TEXT_LEVELUP_MENU_SPACING = 30;
		
		public static int TEXT_LEVELUP_TEXT_X = 250;
		public static int TEXT_LEVELUP_TEXT_Y = 150;
		public static int TEXT_LUEXPLANATION_X = 250;
		public static int TEXT_LUEXPLANATION_Y = 380;
		
		public static GText levelup_text;
		public static GText levelup_explanation;
		public static List<GText> levelup_options;
		
		public static int ICON_LU_X = 260;
		public static int ICON_LU_Y = 255;
		public static List<Sprite> levelup_icons;
		
		/// <summary>
		/// The -1 defaults let a caller refresh the highlight without rewriting the stats text,
		/// which keeps its previous value. MP_increase is only used when HP_increase is given, and
		/// main.levelUpAttacks needs an entry at selectedItem.
		/// </summary>
		public static void DisplayLevelUp(int HP_increase = -1, int MP_increase = -1) {
			levelup_background.enabled = true;
			levelup_explanation.enabled = true;
			
			if(HP_increase != -1) {
				levelup_text.text = "Your HP rose by " + HP_increase + "!\nYour MP rose by " + MP_increase + "!\n\nYou can now learn a new attack:";
			}
			
			levelup_text.enabled = true;
			
			for(int i = 0; i < levelup_options.Count; i++) {
				levelup_options[i].enabled = true;
				if(main.selectedItem == i)
					levelup_options[i].color = selectedColor;
				else
					levelup_options[i].color = textColor;
			}
			
			levelup_explanation.text = Attack.GetExplanation(main.levelUpAttacks[main.selectedItem].id);
		}
		/// <summary>
		/// attacks needs at least as many entries as there are level-up rows. Each call adds a new
		/// set of icons that only HideLevelUp erases, so calls should alternate with it.
		/// </summary>
		public static void SetLevelUpAttacks(List<Attack> attacks) {
			for(int i = 0; i < levelup_options.Count; i++) {
				levelup_options[i].text = attacks[i].name;
				Sprite newIcon = GetIcon(attacks[i].name);
				newIcon.SetPosition(ICON_LU_X, ICON_LU_Y+i*TEXT_LEVELUP_MENU_SPACING);
				newIcon.depth = -30;
				levelup_icons.Add(newIcon);
			}
		}
		public static void HideLevelUp() {
			levelup_background.enabled = false;
			levelup_explanation.enabled = false;
			levelup_text.enabled = false;
			
			for(int i = 0; i < levelup_options.Count; i++) {
				levelup_options[i].enabled = false;
			}
			
			for(int i = 0; i < levelup_icons.Count; i++) {
				if(levelup_icons[i] != null) SpriteEngine.EraseGObject(levelup_icons[i]);
			}
			levelup_icons.Clear();
		}
		
		public static void ChangeAspectRatio(int target) {
			// Targets outside 0 to 2 are ignored entirely, including ApplyChanges.
			if(target > -1 && target < 3) {
				aspectRatio = target;
				switch(target) {
					case 0:
						SpriteEngine.ChangeResolution(800, 600);
						SpriteEngine.cameraOffsetX = 0;
						break;
					case 1:
						SpriteEngine.ChangeResolution(1280, 720);
						SpriteEngine.cameraOffsetX = WIDESCREEN_OFFSET;
						break;
					case 2:
						SpriteEngine.ChangeResolution(1280, 800);
						SpriteEngine.cameraOffsetX = -80;
						break;
				}
				SpriteEngine.graphics.ApplyChanges();
			}
		}
		
		/// <summary>
		/// Uses "icon_" plus the name when that texture is loaded and the generic "icon" otherwise.
		/// Each call creates a new sprite, which the caller must keep and later erase.
		/// </summary>
		public static Sprite GetIcon(string name) {
			string useTexture = "icon_" + name;
			if(!SpriteEngine.textures.ContainsKey(useTexture)) useTexture = "icon";
			return SpriteEngine.CreateSprite(useTexture);
		}
		
		/// <summary>
		/// Only queues the entry; nothing appears until Update reaches it. Command entries
		/// beginning with "!" go through here too.
		/// </summary>
		public static void Msg(string line) {
			backlog.Add(line);
		}
		
		/// <summary>
		/// Advances the typed log by the elapsed game time and handles at most one queued entry per
		/// call.
		/// </summary>
		public static void Update(GameTime gameTime) {
			
			if(hurryUp) {
				// A first hurry completes the current line. A hurry on a completed line pushes the
				// cooldown past its limit, so the check just below takes the next entry in this
				// same call.
				if(currentLetter >= printingLine.Length) {
					lineCooldown = 999999;
				}else {
					currentLetter = printingLine.Length;
				}
				hurryUp = false;
			}
			
			// The cooldown gates commands as well as text.
			if(backlog.Count > 0 && lineCooldown > COOLDOWN_BETWEEN_LINES) {
				string line = backlog[0];
				
				//Check if it's a command
				if(line.StartsWith("!")) {
					// "!victory" and "!defeat" must match exactly. "!sound" and "!icon" take their
					// name from the second space-separated token, so they need one after a space.
					// Commands leave lineCooldown as it is, so a run of them takes one call each
					// and the next text line follows at once.
					switch(line) {
						case "!victory":
							Audio.PlayMusic("TheWorldIsSaved", false);
							HideDemonLord();
							break;
						case "!defeat":
							Audio.PlayMusic("AllHopeIsLost", false);
							HideBackground();
							HideDemonLord();
							break;
					}
					if(line.StartsWith("!sound")) {
						Audio.PlaySound(line.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries)[1]);
					}else if(line.StartsWith("!icon")) {
						nextIcon = line.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries)[1];
					}
				}else {				
					// Keeps at most TEXT_MAIN_COUNT icons, erasing the oldest, which belongs to
					// the row that scrolls off.
					if(icons.Count >= TEXT_MAIN_COUNT) {
						if(icons[0] != null) SpriteEngine.EraseGObject(icons[0]);
						icons.RemoveAt(0);
					}
					
					// Cooldown only builds while the last row matches printingLine, so the text
					// moved up here is the completed previous line; icons move up by one row with
					// it.
					for(int i = 0; i < TEXT_MAIN_COUNT-1; i++) {
						mainText[i].text = mainText[i+1].text;
						if(icons.Count > i) icons[i].SetY(icons[i].position.Y-TEXT_MAIN_SPACING);
					}
					
					printingLine = line;
					
					currentLetter = 0;
					lineCooldown = 0;
					
					Sprite newIcon = GetIcon(nextIcon);
					// The new icon goes beside the last row: 425 + 7*20 = 565.
					newIcon.SetPosition(ICON_X, ICON_Y+(TEXT_MAIN_COUNT-1)*TEXT_MAIN_SPACING);
					newIcon.depth = -5;
					icons.Add(newIcon);
					nextIcon = "";
				}
				
				backlog.RemoveAt(0);
			}
		
			// Once the line is fully shown, or nothing is printing, the pause time accumulates,
			// and an empty backlog switches HandlingText to ClickToContinue even before the pause
			// has elapsed.
			if(mainText[TEXT_MAIN_COUNT-1].text == printingLine || printingLine == "") {
				lineCooldown += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
				
				if(backlog.Count == 0 && main.gameState == Main.GameState.HandlingText) main.gameState = Main.GameState.ClickToContinue;
			}
			
			// At 60 updates per second this adds about 0.67 letters per call, so a 30-letter line
			// appears over roughly 0.75 s.
			currentLetter += LETTERS_PER_SECOND*(float)gameTime.ElapsedGameTime.TotalSeconds;
			
			int uLetter = (int)Math.Floor(currentLetter);
			
			// The clamp keeps Substring within the line even after currentLetter has grown past
			// its length.
			if(uLetter > printingLine.Length) uLetter = printingLine.Length;
			
			mainText[TEXT_MAIN_COUNT-1].text = printingLine.Substring(0, uLetter);
		}
	}
}
