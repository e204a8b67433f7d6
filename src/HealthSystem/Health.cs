using System;
using UnityEngine;

namespace HealthSystem
{
    public class Health
    {
        public int HP { get; private set; }
        public int MaxHP { get; private set; }
        public bool ShowOnFull { get; }

        public event HealthPointsChanged OnDamage;
        public event HealthPointsChanged OnHeal;
        public event Action OnDeath;

        public Health(int maxHP) : this(maxHP, maxHP)
        {
        }

        public Health(int maxHP, int hp, bool showOnFull = true)
        {
            MaxHP = maxHP;
            HP = Mathf.Clamp(hp, 0, maxHP);
            ShowOnFull = showOnFull;
        }

        public void TakeDamage(int amount)
        {
            if (amount > 0) SetHP(HP - amount, true);
        }

        public void Heal(int amount)
        {
            if (amount > 0) SetHP(HP + amount, true);
        }

        public void SetHP(int hp, bool notify)
        {
            int before = HP;
            HP = Mathf.Clamp(hp, 0, MaxHP);
            if (!notify || HP == before) return;

            if (HP < before) OnDamage?.Invoke(before, HP);
            else OnHeal?.Invoke(before, HP);

            // Checked after the handlers, which may give health back (a block returns 90% of a
            // hit), so death comes only from a change that leaves the character at 0.
            if (before > 0 && HP == 0) OnDeath?.Invoke();
        }
    }
}
