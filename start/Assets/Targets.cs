using UnityEngine;

namespace GameHost
{
    // The targets of the shooting modes: the fruit on the target's head, the birds and the bonuses.
    public static class Targets
    {
        public static GameObject Fruit()
        {
            return Make.Prefab("Apple");
        }

        public static GameObject Dove()
        {
            return Make.Prefab("Dove");
        }

        public static GameObject TimeBonus()
        {
            return Make.Prefab("TimeBonus");
        }

        public static GameObject MoneyBonus()
        {
            return Make.Prefab("MoneyBonus");
        }
    }
}
