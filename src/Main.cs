/*
 * Hosts the XNA game loop and holds the state that Combat shares: the two fighters, the enemy's
 * attack pattern, the moves chosen this fight, progress counters and the current screen. gameState
 * decides what MoveSelection and Select do with the shared cursor selectedItem, so the same input
 * walks the move list, the title and settings menus, or the level-up choices. A fight runs from
 * StartCombat through Select, which hands each chosen move to Combat.HandleTurn, to FinishText,
 * which reads battleState to continue, level up or end. Progress is kept in save.dat as [stat],
 * [attack] and [pattern] sections, written by SaveData and read back by LoadData.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using VBXSE;


namespace ConqueringOneself
{
	public class Main : Game
	{
		
		public Main()
		{
			base.Content.RootDirectory = "Content";
			// The sprite engine is set up at 800 by 600 before XNA's Initialize and LoadContent
			// run.
			SpriteEngine.Initialize(this, 800, 600);
		}
		
		public Character player;
		
		public Character enemy;
		
		/// <summary>
		/// Index of the enemy's next attack in enemyPattern; Combat advances and wraps it, and
		/// InitializeEnemy rewinds it.
		/// </summary>
		public int enemyPtnCounter = 0;
		
		/// <summary>
		/// The Demon Lord's scripted attacks, replayed in order; after each victory this becomes
		/// the list of moves the player used in that fight.
		/// </summary>
		public List<Attack> enemyPattern;
		
		/// <summary>
		/// Every move the player picks in the current fight, appended by Select; it is replaced
		/// with a new list before each fight.
		/// </summary>
		public List<Attack> yourAttacks;
		
		public int level = 1;
		public int victories = 0;
		public int losses = 0;
		/// <summary>
		/// Tutorial progress: a value above 3 means the tutorial is over and routes to the title
		/// screen, and a defeat during the tutorial sets it to -1.
		/// </summary>
		public int tutorialState = 0;
		/// <summary>
		/// -1 means no high-score id has been obtained yet.
		/// </summary>
		public int userID = -1;
		
		public GameState gameState = GameState.None;
		
		public BattleState battleState = BattleState.Normal;
		public MenuState menuState = MenuState.Main;
		
		/// <summary>
		/// One cursor is shared by the move list, the title and settings menus and the level-up
		/// choices, so each screen change resets it.
		/// </summary>
		public int selectedItem = 0;
		
		public List<Attack> levelUpAttacks = new List<Attack>();
		
		/// <summary>
		/// Number of attacks offered at a level-up; MoveSelection wraps the cursor within this
		/// count.
		/// </summary>
		public const int LEVELUP_MOVE_CHOICES = 3;
		
		public Sprite tutorialSprite;
		public GText nameEntryPrompt = null;
		public GText nameEntryText = null;
		
		protected override void Initialize()
		{
			Input.Initialize(this);
			// Combat receives its Main reference before base.Initialize, which in XNA goes on to
			// call LoadContent and so FirstStart.
			Combat.Initialize(this);
			base.Initialize();
		}
		
		protected override void LoadContent()
		{
			SpriteEngine.LoadContent();
			Audio.LoadContent(this);
			FirstStart();
		}
		
		protected override void UnloadContent()
		{
		}
		
		protected override void Update(GameTime gameTime)
		{
			Input.Update(gameTime);
			Graphics.Update(gameTime);
			SpriteEngine.Update(gameTime);
			base.Update(gameTime);
		}
		
		protected override void Draw(GameTime gameTime)
		{
			base.GraphicsDevice.Clear(Color.Black);
			
			SpriteEngine.Draw(gameTime);
			base.Draw(gameTime);
		}
		
		public void FirstStart()
		{
			Graphics.Initialize(this);
			// The enemy is built from the player's stats, so the player must exist first. The
			// default pattern is set before LoadData because a saved [pattern] section clears and
			// replaces it. The enemy built here uses the default stats, but StartCombat rebuilds
			// it from the loaded ones.
			InitializeCharacter();
			InitializeEnemy();
			InitializeEnemyMoveListFirst();
			LoadData();
			
			// Players who finished the tutorial go to the title; everyone else goes through the
			// tutorial, after entering a name if none is stored.
			if (tutorialState > 3) GoToTitleScreen();
			else {
				HideAll();
				if (player.name == "") NameEntry();
				else Newbie();
			}
		}
		
		public void HideAll()
		{
			Graphics.HideBackground();
			Graphics.HideCombatStuff();
			Graphics.HideDemonLord();
			Graphics.HideLevelUp();
			Graphics.HideMoves();
			Graphics.HideTitle();
		}
		
		public void NameEntry()
		{
			gameState = GameState.NameEntry;
			nameEntryPrompt = SpriteEngine.CreateGText("Hero, enter your name:", 250, 270);
			nameEntryText = SpriteEngine.CreateGText("_", 300, 300);
			// Shows the current name followed by an underscore that acts as the text cursor.
			if (player != null) nameEntryText.text = player.name + "_";
		}
		
		public void Newbie()
		{
			// The tutorial always restarts from its first page.
			tutorialState = 0;
			gameState = GameState.Tutorial;
			Audio.PlayMusic("RuleOfTheDemonLord", true);
			tutorialSprite = SpriteEngine.CreateSprite("intro", Vector2.Zero);
			tutorialSprite.SetX(Graphics.WIDESCREEN_OFFSET);
			tutorialSprite.depth = -2000;
		}
		
		public void InitializeCharacter()
		{
			List<Attack> moveset = new List<Attack>();
			moveset.Add(new Attack(0));
			moveset.Add(new Attack(1));
			moveset.Add(new Attack(2));
			// The name survives a rebuild, so EraseSavedData's call to FirstStart keeps it while
			// stats and moves return to the starting three attacks.
			string heroName = "";
			if (player != null) {
				heroName = player.name;
			}
			player = new Character(heroName, 100, 100, moveset);
		}
		
		public void InitializeEnemy()
		{
			// Enemy stats are 1.5 times the player's, rounded to even: 100 gives 150, and 125
			// gives 188 because 187.5 rounds to the even 188.
			enemy = new Character("Demon Lord",
				(int)Math.Round(player.maxHP * 1.5f),
				(int)Math.Round(player.maxMP * 1.5f),
				player.availableAttacks);
			// Combat keys status tags by id, so this id separates the enemy's tags from the
			// player's.
			enemy.id = 1;
			enemyPtnCounter = 0;
			
			// A new list leaves the previous fight's list untouched, even though FinishText may
			// have made that list the enemy pattern.
			yourAttacks = new List<Attack>();
		}
		
		public void InitializeEnemyMoveListFirst()
		{
			enemyPattern = new List<Attack>();
			// The first Demon Lord alternates attack 1 and attack 0.
			enemyPattern.Add(new Attack(1));
			enemyPattern.Add(new Attack(0));
		}
		
		
		public void MoveSelection(int direction)
		{
			Audio.PlaySound("blip");
			// The while loops wrap the cursor in both directions for any step: with three items, 2
			// plus 1 gives 0, and 0 minus 1 gives 2.
			selectedItem += direction;
			
			if (gameState == GameState.SelectingMove) {
				while (selectedItem < 0)
					selectedItem += player.availableAttacks.Count;
				while (!(selectedItem < player.availableAttacks.Count))
					selectedItem -= player.availableAttacks.Count;
				Graphics.DisplayMoves();
			} else if (gameState == GameState.TitleScreen) {
				Graphics.scroll = 0;
				while (selectedItem < 0)
					selectedItem += Graphics.title_options.Count;
				while (!(selectedItem < Graphics.title_options.Count))
					selectedItem -= Graphics.title_options.Count;
				Graphics.DisplayTitle();
			} else if (gameState == GameState.LevelUp) {
				while (selectedItem < 0)
					selectedItem += LEVELUP_MOVE_CHOICES;
				while (!(selectedItem < LEVELUP_MOVE_CHOICES))
					selectedItem -= LEVELUP_MOVE_CHOICES;
				Graphics.DisplayLevelUp(-1, -1);
			}
		}
		
		public void Select()
		{
			Audio.PlaySound("select");
			if (gameState == GameState.SelectingMove) {
				// The move is recorded before the turn resolves, and gameState switches to
				// HandlingText so later Select calls no longer treat input as a move choice.
				yourAttacks.Add(player.availableAttacks[selectedItem]);
				Graphics.HideMoves();
				gameState = GameState.HandlingText;
				Combat.HandleTurn();
			}else if (gameState == GameState.TitleScreen) {
				switch (menuState) {
					case MenuState.Main:
						switch (Graphics.TITLE_MENU_OPTIONS[selectedItem]) {
							case "FIGHT THE DEMON LORD":
								StartCombat();
								break;
							
							case "SETTINGS":
								selectedItem = 0;
								menuState = MenuState.Settings;
								Graphics.DisplayTitle();
								break;
							
							case "EXIT":
								Exit();
								break;
						}
						break;
					
					case MenuState.Settings:
						string entry = Graphics.SETTINGS_MENU_OPTIONS[selectedItem];
						if (entry.StartsWith("ASPECT")) {
							// Cycles the aspect ratio setting through 0, 1 and 2.
							Graphics.aspectRatio ++;
							if (Graphics.aspectRatio > 2) Graphics.aspectRatio = 0; //overflow back over
							Graphics.ChangeAspectRatio(Graphics.aspectRatio);
							Graphics.DisplayTitle();
						} else
						if (entry.StartsWith("PILLAR")) {
							Graphics.pillarBox.enabled = !Graphics.pillarBox.enabled;
							Graphics.DisplayTitle();
						} else
						if (entry.StartsWith("FULL")) {
							SpriteEngine.ToggleFullscreen();
							Graphics.DisplayTitle();
						}
						
						// This switch runs for every settings entry after the prefix checks above
						// and handles the entries that act by their exact name.
						switch (Graphics.SETTINGS_MENU_OPTIONS[selectedItem]) {
							case "CHANGE NAME":
								Graphics.HideTitle();
								NameEntry();
								break;
							
							case "RETURN TO MAIN MENU":
								selectedItem = 0;
								menuState = MenuState.Main;
								Graphics.DisplayTitle();
								break;
						}
						break;
				}
			} else if (gameState == GameState.LevelUp) {
				// The chosen attack joins the moveset and the level rises by one.
				player.availableAttacks.Add(levelUpAttacks[selectedItem]);
				level++;
				// During the tutorial each level-up shows the post-battle page and advances
				// tutorialState by one; once tutorialState is past 3, the player goes straight to
				// the title screen, which also saves.
				if (tutorialState > 3) {
					GoToTitleScreen();
				} else {
					Audio.PlayMusic("RuleOfTheDemonLord", true);
					tutorialSprite = SpriteEngine.CreateSprite("postbattle", Vector2.Zero);
					tutorialSprite.SetX(Graphics.WIDESCREEN_OFFSET);
					tutorialSprite.depth = -2000;
					gameState = GameState.Tutorial;
					tutorialState ++;
				}
			}
		}
		
		public void StartCombat()
		{
			Graphics.HideTitle();
			// InitializeEnemy must come first because it rebuilds the Demon Lord from the player's
			// current stats and rewinds the pattern; Combat.StartCombat then fills both fighters
			// from those maximum values.
			InitializeEnemy();
			Combat.StartCombat();
			Graphics.DisplayMoves();
			gameState = GameState.SelectingMove;
		}
		
		public enum GameState {
			None, SelectingMove, HandlingText,
			ClickToContinue,
			TitleScreen,
			LevelUp,
			Tutorial,
			NameEntry,
		}
		
		public enum BattleState {
			Normal, Victorious, Defeat, OutOfBattle
		}
		
		public enum MenuState {
			Main, Settings,
		}
		
		public void FinishText()
		{
			switch(battleState) {
				case BattleState.Normal:
					Graphics.DisplayMoves();
					gameState = GameState.SelectingMove;
					break;
				case BattleState.Victorious:
					// The next Demon Lord replays, in order, the moves the player chose in this
					// fight.
					enemyPattern = yourAttacks;
					victories++;
					Graphics.DisplayMoves();
					LevelUp();
					break;
				case BattleState.Defeat:
					losses++;
					// After the tutorial, a defeat simply returns to the title; during it,
					// tutorialState becomes -1 and the failure page is shown.
					if (tutorialState > 3) GoToTitleScreen();
					else {
						tutorialState = -1;
						gameState = GameState.Tutorial;
						tutorialSprite = SpriteEngine.CreateSprite("failure", Vector2.Zero);
						tutorialSprite.SetX(Graphics.WIDESCREEN_OFFSET);
						tutorialSprite.depth = -2000;
					}
					break;
			}
		}
		
		public void GoToTitleScreen()
		{
			selectedItem = 0;
			Graphics.EraseCombatLog();
			Graphics.HideBackground();
			Graphics.HideDemonLord();
			Graphics.HideMoves();
			Graphics.HideCombatStuff();
			Graphics.HideLevelUp();
			// A high-score id is requested only while none is known, and the level is submitted
			// only once an id was obtained.
			if (userID == -1) userID = HighScores.GetID();
			if (userID != -1) HighScores.SubmitScore(userID, player.name, level);
			HighScores.UpdateScores();
			Graphics.DisplayTitle();
			Audio.PlayMusic("RuleOfTheDemonLord", true);
			gameState = GameState.TitleScreen;
			battleState = BattleState.OutOfBattle;
			// Saving here means every return to the title writes progress to disk.
			SaveData();
		}
		
		public void LevelUp()
		{
			selectedItem = 0;
			Audio.PlayMusic("LevelUp", true);
			// Each level-up raises max HP by 25% and max MP by 5%, rounded: from 100 HP and 100 MP
			// that is +25 and +5.
			int maxHPbonus = (int)Math.Round(player.maxHP * .25f);
			int maxMPbonus = (int)Math.Round(player.maxMP * .05f);
			player.maxHP += maxHPbonus;
			player.maxMP += maxMPbonus;
			// The current moveset is handed to Attack before the offered choices are fetched.
			Attack.InitializeUnlearned(player.availableAttacks);
			levelUpAttacks = Attack.GetMovesToLearn();
			Graphics.SetLevelUpAttacks(levelUpAttacks);
			Graphics.DisplayLevelUp(maxHPbonus, maxMPbonus);
			gameState = GameState.LevelUp;
			battleState = BattleState.OutOfBattle;
		}
		
		/// <summary>
		/// Reads sections marked by "[" lines until a line containing "[end]" or the end of the
		/// file. Blank lines and lines before the first header are ignored.
		/// </summary>
		public void LoadData()
		{
			// Without a save file, the defaults set earlier in FirstStart stay in place.
			if (File.Exists("save.dat")) {
				using StreamReader reader = new StreamReader("save.dat");
				string part = "";
				// The [end] check runs on the latest header before each read, so reading stops
				// right after the [end] line.
				while (!(part.Contains("[end]")) && !reader.EndOfStream) {//read all lines until reach [end]
					string line = reader.ReadLine();
					if (line.StartsWith("[")) {
						part = line;
						// A saved section replaces the defaults rather than adding to them, but
						// only when its header appears in the file.
						if (part == "[attack]") {
							player.availableAttacks.Clear();
						}
						if (part == "[pattern]") {
							enemyPattern.Clear();
						}
					} else {
						if (line != "") {
							switch (part) {
								case "[stat]":
									// Lines without exactly one "=" are skipped, so a name
									// containing "=" is not loaded. Unknown keys are ignored, and
									// a non-numeric value for a numeric key makes Convert.ToInt32
									// throw.
									string[] split = line.Split(new string[]{"="}, StringSplitOptions.None);
									if (split.Length == 2) {//if there are two statements
										switch (split[0]) {
											case "hp":
												player.maxHP = Convert.ToInt32(split[1]);
												break;

											case "mp":
												player.maxMP = Convert.ToInt32(split[1]);
												break;
											
											case "level":
												level = Convert.ToInt32(split[1]);
												break;
											
											case "id":
												userID = Convert.ToInt32(split[1]);
												break;
											
											case "victories":
												victories = Convert.ToInt32(split[1]);
												break;
											
											case "defeats":
												// The file key is "defeats" while the field is named
												// losses.
												losses = Convert.ToInt32(split[1]);
												break;
											
											case "tutorial":
												tutorialState = Convert.ToInt32(split[1]);
												break;
												
											case "name":
												player.name = split[1];
												break;
										}
									}
									break;
								
								case "[attack]":
									// Each line holds one attack id, from which the Attack is
									// rebuilt.
									player.availableAttacks.Add(new Attack(Convert.ToInt32(line)));
									break;
								
								case "[pattern]":
									enemyPattern.Add(new Attack(Convert.ToInt32(line)));
									break;
							}
						}
					}
				}
				reader.Close();
			}
		}
		
		public void SaveData()
		{
			//open a streamwriter in the save file, overwriting its contents
			FileStream fs = new FileStream("save.dat", FileMode.Create);
			StreamWriter writer = new StreamWriter(fs);
			//write the numbers to the file
			
			writer.WriteLine("[stat]");
			// The keys match the names LoadData switches on; the name is written as is, so a name
			// containing "=" will not load back.
			writer.WriteLine("name=" + player.name);
			writer.WriteLine("hp="+player.maxHP);
			writer.WriteLine("mp="+player.maxMP);
			writer.WriteLine("level="+level);
			writer.WriteLine("victories="+victories);
			writer.WriteLine("defeats="+losses);
			writer.WriteLine("tutorial="+tutorialState);
			writer.WriteLine("id="+userID);
			
			writer.WriteLine("[attack]");
			for (int i = 0; i < player.availableAttacks.Count; i++) {
				// Attacks and the pattern are stored as ids only.
				writer.WriteLine(Convert.ToString(player.availableAttacks[i].id));
			}
			
			writer.WriteLine("[pattern]");
			for (int i = 0; i < enemyPattern.Count; i++) {
				writer.WriteLine(Convert.ToString(enemyPattern[i].id));
			}
			
			writer.WriteLine("[end]");
			//always close your streams!
			writer.Close();
			fs.Close();
		}
		
		public void EraseSavedData()
		{
			// Progress resets in memory, but userID is kept and is the only value written, so the
			// high-score identity survives the erase.
			tutorialState = 0;
			victories = 0;
			losses = 0;
			level = 1;
			menuState = MenuState.Main;
			//open a streamwriter in the save file, overwriting its contents
			FileStream fs = new FileStream("save.dat", FileMode.Create);
			StreamWriter writer = new StreamWriter(fs);
			//write the numbers to the file
			
			writer.WriteLine("[stat]");
			writer.WriteLine("id=" + userID);
			
			writer.WriteLine("[end]");
			//always close your streams!
			writer.Close();
			fs.Close();
			
			//erase things that the user will confuse as his character!
			Graphics.HideBackground();
			Graphics.HideCombatStuff();
			Graphics.HideDemonLord();
			Graphics.HideLevelUp();
			Graphics.HideMoves();
			Graphics.HideTitle();
			// The tutorial sprite is erased only if one was ever created.
			if (tutorialSprite != null) SpriteEngine.EraseGObject(tutorialSprite);
			Graphics.EraseCombatLog();
			// FirstStart then rebuilds the player (keeping the in-memory name), the enemy and the
			// pattern, reads back only the id, and with tutorialState at 0 restarts the tutorial.
			Graphics.EraseTitleStuff();
			
			//now set everything like it was before the user even started playing!
			FirstStart();
		}
	}
}
