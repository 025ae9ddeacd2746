/*
 * Runs one fight between main.player and main.enemy. StartCombat refills both fighters and clears
 * their status tags. Each HandleTurn then takes the player's selected attack and the enemy's next
 * scripted attack, orders them by priority, and resolves each through PerformMove. PerformMove
 * applies the per-move upkeep and dispatches on the attack's effect to DealDamage, HealUser,
 * MeditateUser, MPDamage or the tag list, and CheckCounter is consulted before damage lands.
 * Status lives as string tags in a dictionary keyed by character id that every method here shares,
 * and Initialize must run before any other call because all state is reached through the stored
 * Main.
 */
using System;
using System.Collections.Generic;
using VBXSE;

namespace ConqueringOneself {
	public static class Combat {
		
		/// <summary>
		/// Set once by Initialize; every method here reads and writes fighter and battle state
		/// through it.
		/// </summary>
		private static Main main;
		
		/// <summary>
		/// Shown in each turn header; reset to 1 by StartCombat and advanced only while both
		/// fighters are still standing.
		/// </summary>
		static int turn = 1;
		
		public static void Initialize(Main main)
		{
			Combat.main = main;
		}
		
		/// <summary>
		/// Status tags per fighter, keyed by Character.id; StartCombat and the Reality effect
		/// rebuild it with exactly the player's and the enemy's ids, so a lookup with any other id
		/// throws KeyNotFoundException.
		/// </summary>
		static Dictionary<int, List<string>> effects = new Dictionary<int, List<string>>();
		
		public static void StartCombat()
		{
			// Main.Select appends each move the player chooses here; on victory this list drives
			// the forgotten-attack count and becomes the next enemy pattern.
			main.yourAttacks = new List<Attack>();
			
			main.selectedItem = 0;
			
			// Both fighters start every fight at full HP and MP, regardless of how the last fight
			// ended.
			main.player.HP = main.player.maxHP;
			main.enemy.HP = main.enemy.maxHP;
			main.player.MP = main.player.maxMP;
			main.enemy.MP = main.enemy.maxMP;
			
			// A fresh dictionary drops every tag left over from the previous fight, including
			// regeneration and aura.
			effects = new Dictionary<int, List<string>>();
			effects.Add(main.player.id, new List<string>());
			effects.Add(main.enemy.id, new List<string>());
			
			Graphics.DisplayMoves();
			Graphics.DisplayCombatStuff();
			Graphics.ShowBackground();
			Graphics.ShowDemonLord();
			Audio.PlayMusic("TheFateOfTheWorld", true);
			
			main.battleState = Main.BattleState.Normal;
			
			turn = 1;
		}
		
		public static void HandleTurn()
		{
			Graphics.Msg("!icon turn");
			Graphics.Msg("---TURN " + turn + "---");
			Character userObj = main.player;
			Character victimObj = main.enemy;
			Attack userAttk = userObj.availableAttacks[main.selectedItem];
			// The enemy does not choose; it follows its pattern in order, and enemyPtnCounter is
			// its position in that pattern.
			Attack victimAtk = main.enemyPattern[main.enemyPtnCounter];
			// A lower priority value acts first, and the else branch sends the enemy first on a
			// tie. For example, player 0 against enemy 1 lets the player strike first, while 1
			// against 1 lets the enemy strike first.
			if (userAttk.priority < victimAtk.priority) {
				PerformMove(userObj, victimObj, userAttk);
				PerformMove(victimObj, userObj, victimAtk);
			} else {
				PerformMove(victimObj, userObj, victimAtk);
				PerformMove(userObj, victimObj, userAttk);
			}
			main.enemyPtnCounter ++;
			// Wraps back to the start so the pattern repeats; with two entries the counter runs 0,
			// 1, 0, 1.
			if (!(main.enemyPtnCounter < main.enemyPattern.Count)) main.enemyPtnCounter = 0;
			// Defend, the two counter stances and nullify last only for the turn they were set, so
			// they are stripped from both fighters here; regeneration and aura stay until a
			// Reality move or the next fight.
			foreach (List<string> ef in effects.Values) {
				RemoveThese(ef, new string[]{"defend", "counterphysical", "countermagical", "nullify"});
			}
			
			// The player's HP is checked first, so if both fighters drop to 0 in the same turn the
			// result is a defeat.
			if (userObj.HP <= 0) {
				userObj.HP = 0;
				main.battleState = Main.BattleState.Defeat;
				Graphics.Msg("!defeat");
				Graphics.Msg("You collapse to the ground...");
				Graphics.Msg("--YOU HAVE BEEN DEFEATED!--");
			} else if (victimObj.HP <= 0) {
				// Only when the player holds exactly eight attacks does the dying Demon Lord take
				// one away.
				if (userObj.availableAttacks.Count == 8) {
					//finds the attack that was used the most and removes it
					int[] count = new int[userObj.availableAttacks.Count];
					// Counts, for each slot of the current moveset, how often a move with the same
					// id was chosen this fight; choices no longer in the moveset are skipped.
					for (int i = 0; i < main.yourAttacks.Count; i++) {
						int which = -1;
						for (int o = 0; o < userObj.availableAttacks.Count; o++) {
							if (userObj.availableAttacks[o].id == main.yourAttacks[i].id) which = o;
						}
						if (which != -1) {
							count[which]++;
						}
					}
					// Picks the most-used slot. The strict comparison keeps the lowest index on a
					// tie, so counts 2, 5, 5 choose index 1. Starting maxtimes at -1 means slot 0
					// is chosen when every count is 0.
					int max = 0;
					int maxtimes = -1;
					for (int i = 0; i < count.Length; i++) {
						if (count[i] > maxtimes) {
							max = i;
							maxtimes = count[i];
						}
					}
					Attack disaster = userObj.availableAttacks[max];
					userObj.availableAttacks.RemoveAt(max);
					Graphics.Msg("With his last breath, the Demon Lord casts a strange spell!");
					Graphics.Msg("!sound forget");
					Graphics.Msg("!icon ohno");
					Graphics.Msg("You have forgotten the attack '" + disaster.name + "'!");
				}
				// Clamps the enemy's HP so a negative value from overkill never shows.
				victimObj.HP = 0;
				main.battleState = Main.BattleState.Victorious;
				Graphics.Msg("!victory");
				Graphics.Msg("The Demon Lord collapses to the ground!");
				Graphics.Msg("--YOU ARE VICTORIOUS!--");
			}
			Graphics.Msg("(Press any key.)");
			// The counter stays put once the fight is decided, so a finished fight ends on its
			// last turn number.
			if (userObj.HP > 0 && victimObj.HP > 0)
				turn ++;
			// Resets the cursor so the next move selection starts at the first attack.
			main.selectedItem = 0;
		}
		
		/// <summary>
		/// Strips every occurrence of each listed tag, since the same tag can be added more than
		/// once; the list is changed in place and the same list is returned.
		/// </summary>
		public static List<string> RemoveThese(List<string> input, string[] toFilter) {
			for (int i = 0; i < toFilter.Length; i++) {
				while (input.Contains(toFilter[i])) input.Remove(toFilter[i]);
			}
			return input;
		}
		
		public static void PerformMove(Character user, Character victim, Attack move)
		{
			if (user.HP > 0) {//don't do anything if the user is dead!
				// Upkeep effects fire at the start of each of the owner's moves, before MP is
				// paid, and restore up to 10. The silent call suppresses the generic heal message,
				// so this custom line appears only when something was actually restored.
				if (effects[user.id].Contains("regeneration")) {
					long regenDelta = HealUser(user, victim, 10, true);
					if (regenDelta > 0) {
						Graphics.Msg("!icon healing");
						Graphics.Msg("!sound regenerate");
						Graphics.Msg(user.name + " regenerates " + regenDelta + " HP!");
					}
				}
				// The aura works the same way for MP, restoring up to 10 per move.
				if (effects[user.id].Contains("aura")) {
					long auraDelta = MeditateUser(user, victim, 10, true);
					if (auraDelta > 0) {
						Graphics.Msg("!icon restoration");
						Graphics.Msg("!sound auraeffect");
						Graphics.Msg(user.name + "'s aura grants him " + auraDelta + " MP!");
					}
				}
				// The move's sound, icon and text are sent even if the move then fizzles or is
				// nullified.
				Graphics.Msg("!sound "+move.name);
				Graphics.Msg("!icon "+move.name);
				Graphics.Msg(user.name + " uses " + move.name + "!");
				// The move takes effect only when PayMP reports success; otherwise control ends in
				// the fizzle branch below.
				if (user.PayMP(move.mpCost)) {
					// A nullify tag on the opponent cancels every effect of this move, including
					// self-targeted ones such as Heal or Defend; only UnblockableDamage passes
					// through.
					if (effects[victim.id].Contains("nullify") && move.effect != AttackEffect.UnblockableDamage) {
						Graphics.Msg("!sound fizzle");
						Graphics.Msg("!icon fizzle");
						Graphics.Msg("But his actions are nullified by the mana floating around!");
					} else {
					switch (move.effect) {
						case AttackEffect.Damage:
							DealDamage(user, victim, move, false);
							break;
						
						case AttackEffect.UnblockableDamage:
							DealDamage(user, victim, move, true);
							break;
						
						case AttackEffect.Defend:
							effects[user.id].Add("defend");
							Graphics.Msg(user.name + " is shielding himself from attacks!");
							break;
						
						case AttackEffect.CounterPhysical:
							effects[user.id].Add("counterphysical");
							Graphics.Msg(user.name + " takes a defensive stance!");
							break;
						
						
						case AttackEffect.CounterMagical:
							effects[user.id].Add("countermagical");
							Graphics.Msg(user.name + " closes his eyes!");
							break;
						
						
						case AttackEffect.Heal:
							HealUser(user, victim, move.strength, false);
							break;
						
						case AttackEffect.Drain:
							// Heals by the damage that actually landed after blocking or
							// countering, still capped by missing HP, so a countered drain heals
							// nothing.
							int healthGain = DealDamage(user, victim, move, false);
							HealUser(user, victim, healthGain, false);
							break;
						
						case AttackEffect.Berserker:
							// Recoil applies only when the hit landed. It is half the move's
							// strength rounded by Math.Round's default to-even rule, so strength 5
							// gives 2 and strength 7 gives 4. The user's HP is not clamped here;
							// HandleTurn checks it afterwards.
							if (DealDamage(user, victim, move, false) > 0) {
								if (victim.id == 0) Graphics.Msg("!sound hit"); else Graphics.Msg("!sound gethit");
								int recoilDamage = (int)Math.Round(move.strength/2f);
								user.HP -= recoilDamage;
								Graphics.Msg("!icon damage");
								Graphics.Msg(user.name + " receives " + recoilDamage + " recoil damage!");
							}
							break;
						
						case AttackEffect.Nullify:
							effects[user.id].Add("nullify");
							Graphics.Msg("The environment is filled with mana!");
							break;
						
						
						case AttackEffect.RestoreMP:
							MeditateUser(user, victim, move.strength);
							break;
						
						case AttackEffect.MPDamage:
							MPDamage(user, victim, move);
							break;
						
						case AttackEffect.Regeneration:
							Graphics.Msg(user.name + "'s body starts regenerating!");
							effects[user.id].Add("regeneration");
							break;
						
						case AttackEffect.Aura:
							Graphics.Msg("A magical aura surrounds " + user.name + "!");
							effects[user.id].Add("aura");
							break;
						
						// Replaces the whole dictionary, which clears every tag on both fighters,
						// including the user's own regeneration or aura.
						case AttackEffect.Reality:
							Graphics.Msg("All lasting effects vanish!");
							effects = new Dictionary<int, List<string>>();
							effects.Add(main.player.id, new List<string>());
							effects.Add(main.enemy.id, new List<string>());
							break;
					}
					// lastMove is recorded only for moves that went through, and CheckCounter uses
					// it as the counterattack strength.
					user.lastMove = move;
					}
				} else {
					Graphics.Msg("!sound fizzle");
					Graphics.Msg("!icon fizzle");
					Graphics.Msg("But the spell fizzles due to lack of mana!");
				}
			}
		}
		
		public static int DealDamage(Character user, Character victim, Attack move, bool unblockable = false)
		{
			int dmg = move.strength;
			// A defending victim halves the hit, rounded to even (15 becomes 8, 25 becomes 12),
			// and in that case counter stances are not checked at all. Unblockable damage skips
			// both defend and counters.
			if (effects[victim.id].Contains("defend") && !unblockable) {
				dmg = (int)Math.Round(dmg/2f);
				Graphics.Msg(victim.name + " manages to partially block the attack!");
			} else if (!unblockable) {
				bool wasCounter = CheckCounter(user, victim, move, dmg);
				if (wasCounter) dmg = 0;
			}
			// Keeps a negative strength from healing the victim.
			if (dmg < 0) dmg = 0;
			// HP may go below zero here; HandleTurn clamps it when it decides the outcome.
			victim.HP -= dmg;
			
			if (dmg > 0) {
				if (victim.id == 1) Graphics.Msg("!sound hit"); else Graphics.Msg("!sound gethit");
				Graphics.Msg("!icon damage");
				Graphics.Msg(dmg + " damage dealt to " + victim.name + "!");
			}
			// Returns the amount that actually landed, which Drain and Berserker rely on.
			return dmg;
		}
		
		public static long HealUser(Character user, Character victim, int amount, bool silent = false)
		{
			// Restores the missing HP capped at amount: with maxHP 100, HP 95 and amount 10, delta
			// is 5. When nothing is missing, HP is unchanged and 0 is returned; a negative amount
			// is returned as is without changing HP.
			long delta = user.maxHP - user.HP;
			if (delta > amount) delta = amount;
			if (delta > 0) {
				user.HP += delta;
				if (!silent) Graphics.Msg("!sound healing");
				if (!silent) Graphics.Msg("!icon healing");
				if (!silent) Graphics.Msg(user.name + " heals " + delta + " HP!");
			}
			return delta;
		}
		
		public static long MeditateUser(Character user, Character victim, int amount, bool silent = false)
		{
			// Uses the same capping as HealUser, applied to MP.
			long delta = user.maxMP - user.MP;
			if (delta > amount) delta = amount;
			if (delta > 0) {
				user.MP += delta;
				if (!silent) Graphics.Msg("!sound healing");
				if (!silent) Graphics.Msg("!icon restoration");
				if (!silent) Graphics.Msg(user.name + " recovers " + delta + " MP!");
			}
			return delta;
		}
		
		public static bool CheckCounter(Character user, Character victim, Attack move, int damage) {
			int counter = 0;
			bool counterOccurred = false;
			// A counter needs the stance that matches the attack's type and a positive pending
			// damage; the physical stance is checked before the magical one.
			if (effects[victim.id].Contains("counterphysical") && move.type == AttackType.Physical && damage > 0) {
				// The counter's strength is the victim's last successful move, which within a turn
				// is the stance move itself, since the tags are cleared at the end of every turn.
				counter = victim.lastMove.strength;
				Graphics.Msg("!sound counter");
				Graphics.Msg("!icon disrupt");
				Graphics.Msg("But " + victim.name + " manages to counterattack!");
				counterOccurred = true;
			} else if (effects[victim.id].Contains("countermagical") && move.type == AttackType.Magic && damage > 0) {
				counter = victim.lastMove.strength;
				Graphics.Msg("!sound counter");
				Graphics.Msg("!icon disrupt");
				Graphics.Msg("But " + victim.name + " manages to disrupt the flow of mana!");
				counterOccurred = true;
			}
			// The counterattack hits the attacker, while the caller zeroes the original damage
			// when this returns true.
			user.HP -= counter;
			if (counter > 0) {//the damage isn't 0, so let's inform the user!
				if (victim.id == 0) Graphics.Msg("!sound hit"); else Graphics.Msg("!sound gethit");
				Graphics.Msg("!icon damage");
				Graphics.Msg(user.name + " receives " + counter + " damage!");
			}
			return counterOccurred;
		}
		
		/// <summary>
		/// Takes a certain amount of MP from the victim. 
		/// Does not check if the move user has the required MP for the attack.
		/// </summary>
		public static int MPDamage(Character user, Character victim, Attack move) {
			//deduce the damage that the move will do
			int dmg = move.strength;
			// MP damage can be countered like HP damage, but defend does not halve it.
			bool wasCounter = CheckCounter(user, victim, move, dmg);
			if (wasCounter) dmg = 0;
			if (dmg < 0) dmg = 0;
			victim.MP -= dmg;//deal the damage and cap it off at zero
			// Only the pool is clamped: a victim with 5 MP hit for 20 ends at 0, yet the message
			// and the return value still report 20.
			if (victim.MP < 0) victim.MP = 0;
			//tell the victim how much damage is dealt
			if (dmg > 0) {//the damage isn't 0, so let's inform the user!
				if (victim.id == 1) Graphics.Msg("!sound hit"); else Graphics.Msg("!sound Drain");
				Graphics.Msg("!icon mpdamage");
				Graphics.Msg(victim.name + " lost " + dmg + " MP!");
			}
			return dmg;
		}
	}
}
