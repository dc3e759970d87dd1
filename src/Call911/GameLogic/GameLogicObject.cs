using System;

namespace Call911.GameLogic
{
    /// <summary>
    /// Something the player can buy and inspect: recruits, vehicles, equipment, infrastructure.
    /// </summary>
    [Serializable]
    public abstract class GameLogicObject
    {
        public int price;

        public virtual string getName()
        {
            return string.Empty;
        }

        public virtual string getTooltip()
        {
            return getName();
        }

        public virtual void buyThisType()
        {
        }
    }
}
