
/*
 * Holds one hit: attacker byte, victim id, amount, origin point and type; GetDamage returns the
 * amount unchanged.
 */
namespace COW
{
    public class DamageInfo
    {
        public byte Damager; // InstanceID
        public int Victim;

        public int DamageValue;
        
        public UnityEngine.Vector3 DamageOriginal = UnityEngine.Vector3.zero;
        public EDamageType DamageType;

        public int GetDamage()
        {
            return DamageValue;
        }

    };

}
