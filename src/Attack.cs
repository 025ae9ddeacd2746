/*
 * Holds the game's fixed table of nineteen moves and the logic for offering new ones at level up.
 * The constructor turns an id into a configured Attack through SetAttack. InitializeUnlearned
 * fills the shared static unlearnedAttacks list from what a character already knows.
 * GetMovesToLearn then draws distinct random entries from that list, so it depends on
 * InitializeUnlearned having run first. GetExplanation supplies the matching help text, adding the
 * priority read from a freshly built Attack.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ConqueringOneself
{
    public class Attack
    {
        /// <summary>
        /// Must equal the number of ids the constructor's switch recognizes (0 to 18), because
        /// InitializeUnlearned treats every id below it as a real attack and GetMovesToLearn passes
        /// those ids straight back to the constructor.
        /// </summary>
        public const int NUMBER_OF_ATTACKS = 19;

        /// <summary>
        /// Stays -1 when the constructor gets an id outside 0 to 18, since the default branch sets
        /// nothing; such an object keeps every field initializer below.
        /// </summary>
        public int id = -1;
        public string name = "NAMELESS";
        public int strength = 50;
        public AttackEffect effect = AttackEffect.Damage;
        public int mpCost = 0;
        /// <summary>
        /// Values in the table range from -10 to 9, and GetExplanation shows this number to the
        /// player.
        /// </summary>
        public int priority = 0;
        public AttackType type = AttackType.Physical;
        /// <summary>
        /// Shared by all callers and replaced wholesale by InitializeUnlearned; it holds attack
        /// ids, not list positions, and starts empty.
        /// </summary>
        public static List<int> unlearnedAttacks = new List<int>();

        /// <summary>
        /// Each case passes its own id back into SetAttack, so for 0 to 18 the id field matches the
        /// constructor argument.
        /// </summary>
        public Attack(int id)
        {
            switch (id)
            {
                default:
                    break;

                case 0:
                    // Relies on SetAttack's defaults: no MP cost, physical type, priority 0.
                    SetAttack(0, "Attack", 50, AttackEffect.Damage);
                    break;

                case 1:
                    SetAttack(1, "Defend", 0, AttackEffect.Defend, 0, AttackType.Physical, -9);
                    break;

                case 2:
                    SetAttack(2, "Counterstrike", 25, AttackEffect.CounterPhysical, 0, AttackType.Physical, -9);
                    break;

                case 3:
                    SetAttack(3, "Thunderbolt", 60, AttackEffect.Damage, 20, AttackType.Magic, -1);
                    break;

                case 4:
                    SetAttack(4, "Heal", 100, AttackEffect.Heal, 50, AttackType.Magic, -1);
                    break;

                case 5:
                    SetAttack(5, "Drain", 30, AttackEffect.Drain, 10, AttackType.Magic, 1);
                    break;

                case 6:
                    SetAttack(6, "Disruption", 25, AttackEffect.CounterMagical, 10, AttackType.Magic, -9);
                    break;

                case 7:
                    SetAttack(7, "Berserker", 100, AttackEffect.Berserker, 0, AttackType.Physical, 9);
                    break;

                case 8:
                    SetAttack(8, "Nullify", 0, AttackEffect.Nullify, 50, AttackType.Magic, -4);
                    break;

                case 9:
                    SetAttack(9, "Meditate", 50, AttackEffect.RestoreMP, 0, AttackType.Magic, 5);
                    break;

                case 10:
                    SetAttack(10, "Thunderstorm", 150, AttackEffect.Damage, 100, AttackType.Magic, -1);
                    break;

                case 11:
                    SetAttack(11, "Ghostpunch", 40, AttackEffect.Damage, 0, AttackType.Magic, 4);
                    break;

                case 12:
                    SetAttack(12, "Soulnumb", 40, AttackEffect.MPDamage, 10, AttackType.Magic, 7);
                    break;

                case 13:
                    SetAttack(13, "Instakick", 30, AttackEffect.Damage, 0, AttackType.Physical, -10);
                    break;

                case 14:
                    SetAttack(14, "Instablast", 30, AttackEffect.Damage, 10, AttackType.Magic, -10);
                    break;

                case 15:
                    SetAttack(15, "Unblockable", 25, AttackEffect.UnblockableDamage, 0, AttackType.Physical, 2);
                    break;

                case 16:
                    SetAttack(16, "Regeneration", 0, AttackEffect.Regeneration, 50, AttackType.Magic, 6);
                    break;

                case 17:
                    SetAttack(17, "Aura", 0, AttackEffect.Aura, 20, AttackType.Magic, 6);
                    break;

                case 18:
                    SetAttack(18, "Reality", 0, AttackEffect.Reality, 0, AttackType.Magic, -8);
                    break;
            }
        }

        /// <summary>
        /// Overwrites every field, so nothing from the initializers survives for a recognized id.
        /// </summary>
        public void SetAttack(int id, string name, int strength, AttackEffect effect, int mpCost = 0, AttackType type = AttackType.Physical, int priority = 0)
        {
            this.id = id;
            this.name = name;
            this.strength = strength;
            this.effect = effect;
            this.mpCost = mpCost;
            this.type = type;
            this.priority = priority;
        }

        // build the list of attack ids that have not been learned yet
        public static void InitializeUnlearned(List<Attack> learnedAttacks)
        {
            // Rebuilt from scratch on each call, so ids learned since the last call drop out. For
            // example, learned ids 0, 1 and 2 leave ids 3 through 18, which is sixteen entries.
            unlearnedAttacks = new List<int>();
            for (int i = 0; i < NUMBER_OF_ATTACKS; i++)
            {
                bool learned = false;
                // Only the id is compared, so repeated learned attacks, or ones with ids outside 0
                // to 18 such as -1, change nothing in the result.
                for (int j = 0; j < learnedAttacks.Count; j++)
                {
                    if (learnedAttacks[j].id == i)
                        learned = true;
                }

                if (!learned) // it is not already learned
                    unlearnedAttacks.Add(i);
            }
        }

        // returns the random moves
        public static List<Attack> GetMovesToLearn()
        {
            List<Attack> toReturn = new List<Attack>();

            // Holds positions in unlearnedAttacks, not attack ids, and duplicates are rejected so
            // each offered move differs. The loop only ends once it has Main.LEVELUP_MOVE_CHOICES
            // distinct positions, which needs unlearnedAttacks to hold at least that many ids.
            List<int> pickedIndices = new List<int>();
            Random rand = new Random();
            while (pickedIndices.Count < Main.LEVELUP_MOVE_CHOICES)
            {
                int x = rand.Next(unlearnedAttacks.Count);
                if (!pickedIndices.Contains(x))
                    pickedIndices.Add(x);
            }

            for(int i = 0; i < pickedIndices.Count; i++)
            {
                // Maps each position back to its attack id. Nothing is removed from
                // unlearnedAttacks here, so the same ids stay on offer until InitializeUnlearned
                // runs again.
                toReturn.Add(new Attack(unlearnedAttacks[pickedIndices[i]]));
            }

            return toReturn;
        }

        // gets an explanation of a move for the leveling up screen
        public static string GetExplanation(int id)
        {
            // The priority comes from a freshly built Attack, so it always matches the constructor
            // table; for id 3 the suffix is a new line reading "(Priority: -1)".
            string priority = "\n(Priority: " + new Attack(id).priority + ")";

            // The MP costs and damage figures in these texts are typed out by hand rather than
            // read from the fields, so changing a number in the constructor also needs the
            // matching text changed. Some figures, such as Berserker's 50 self-damage or
            // Regeneration's 10 HP per turn, appear only here.
            switch (id)
            {
                default:
                    // Unknown ids get an empty string with no priority suffix.
                    return "";

                case 0:
                    return "A basic physical attack. Deals 50\ndamage." + priority;

                case 1:
                    return "Defend against incoming attacks.\nHalves all damage received this turn." + priority;

                case 2:
                    return "If your enemy uses a physical\nattack, counterattack for 25 damage." + priority;

                case 3:
                    return "MP COST: 20\nA basic magical\nattack. Deals 60 damage." + priority;

                case 4:
                    return "MP COST: 50\nA spell to heal 100 HP." + priority;

                case 5:
                    return "MP COST: 10\nBlack magic to drain\n30 HP from your enemy." + priority;

                case 6:
                    return "MP COST: 10\nIf your enemy uses a magical attack,\ncounterattack for 25 damage." + priority;

                case 7:
                    return "Charge recklessly towards your enemy.\nDeals 100 damage to him and 50 damage\nto you." + priority;

                case 8:
                    return "MP COST: 50\nCompletely prevent all effects from\nyour enemy's attack." + priority;

                case 9:
                    return "Meditate to restore 50 MP." + priority;

                case 10:
                    return "MP COST: 100\nA powerful magic attack, dealing 150 damage." + priority;

                case 11:
                    return "A magic attack that costs no MP.\nDeals 40 damage." + priority;

                case 12:
                    return "MP COST: 10\nAn attack that strikes the soul.\nLowers enemy's MP by 40." + priority;

                case 13:
                    return "A very quick physical attack.\nDeals 30 damage." + priority;

                case 14:
                    return "MP COST: 10\nA very quick magical attack.\nDeals 30 damage." + priority;

                case 15:
                    return "An attack that cannot be\ndefended against.\nDeals 25 damage." + priority;

                case 16:
                    return "MP COST: 50\nHeals 10 HP every turn.\nLasts until dispelled." + priority;

                case 17:
                    return "MP COST: 20\nRecovers 10 MP every turn.\nLasts until dispelled." + priority;

                case 18:
                    return "Dispel all lasting effects." + priority;
            }
        }
    }
}
