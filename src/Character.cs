using System.Collections.Generic;

namespace ConqueringOneself
{
    public class Character
    {
        public long HP = 200;
        public long maxHP = 200;
        public long MP = 100;
        public long maxMP = 100;
        public string name = "";
        public int id = 0;

        public List<Attack> availableAttacks;
        public Attack lastMove;

        /// <summary>
        /// The starting HP and MP also become the maximums.
        /// </summary>
        public Character(string name, long HP, long MP, List<Attack> availableAttacks)
        {
            this.HP = HP;
            this.MP = MP;
            this.maxHP = HP;
            this.maxMP = MP;
            this.name = name;
            this.availableAttacks = availableAttacks;
        }

        // pay an mp cost, if you don't have enough MP then you don't pay and get 0 MP, and function returns false
        // more logic can be done beforehand to make sure the character does not use a spell without sufficient MP, but it is backlogic here too
        public bool PayMP(int amount)
        {
            // The cost is taken first. For example, 30 MP paying 50 leaves 0 MP and returns false;
            // the MP is still used up.
            MP -= amount;
            if (MP < 0)
            {
                MP = 0;
                return false;
            }
            return true;
        }
    }
}
