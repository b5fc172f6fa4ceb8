/*
 * Tracks mana as a current amount that regenerates up to a current cap, while the cap itself grows
 * toward a fixed maximum. Tick first raises the cap by maxManaAcceleration per unit of time, then
 * adds currentSpeed.value per unit of time to mana, raised by manaAcceleration percent while
 * accelerationActive holds. SetMana and SetMaxMana clamp mana between 0 and the cap, and the cap
 * between 0 and the maximum.
 */
using System;

using PrivoTro.DragonFire;

[Serializable]
public class Mana
{
    private MemFloat maxMana;

    private MemFloat currentMana;

    private MemFloat currentMaxMana;

    private MemFloat _manaAcceleration;

    private MemFloat _maxManaAcceleration;

    public float manaAcceleration
    {
        get
        {
            return (float)this._manaAcceleration;
        }

        set
        {
            this._manaAcceleration = value;
        }
    }

    public float maxManaAcceleration
    {
        get
        {
            return (float)this._maxManaAcceleration;
        }

        set
        {
            this._maxManaAcceleration = value;
        }
    }

    public RevertablePropertyFloat currentSpeed { get; set; }

    public ManaConfig Config;

    public float CurrentMaxMana
    {
        get
        {
            return this.currentMaxMana;
        }

        set
        {
            // Setting the cap also re-clamps mana, so lowering the cap from 8 to 5 drops mana from
            // 7 to 5.
            this.SetMaxMana(value);
            this.SetMana(this.currentMana);
        }
    }

    public float CurrentMana
    {
        get
        {
            return this.currentMana;
        }

        set
        {
            this.SetMana(value);
        }
    }


    public bool accelerationActive
    {
        get
        {
            // Acceleration applies once game time reaches 120 outside scrolling battles, or
            // whenever currentSpeed has a positive modifier.
            return (!SingletonMonoBehaviour<BattleField>.Instance.isScrollingBattle && SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.gameTime >= 120.0f) || this.currentSpeed.modifiersValue > 0;
        }
    }

    public Mana(ManaConfig config)
    {
        this.Config = config;
        this.manaAcceleration = this.Config.ManaAcceleration;
        this.maxMana = (int)config.MaxMana;
        // The config values are truncated to whole numbers. Starting mana is assigned directly,
        // without SetMana's clamp.
        this.CurrentMaxMana = (int)config.StartingMaxMana;
        this.currentSpeed = new RevertablePropertyFloat(config.RegenMana);
        this.currentMana = (int)config.StartingMana;

        this.maxManaAcceleration = config.MaxManaIncreaseSpeed;
    }

    public float AdjustMana(float amount)
    {
        return this.SetMana(this.currentMana + amount);
    }

    private float SetMana(float value)
    {
        this.currentMana = Math.Min(currentMaxMana, Math.Max(0, value));
        return this.currentMana;
    }

    public bool HasMana(float amount)
    {
        return this.CurrentMana >= amount;
    }

    public bool HasMaxMana()
    {
        return this.CurrentMaxMana >= this.maxMana;
    }

    public void Tick(float TickDelta)
    {
        if (this.currentMaxMana < this.maxMana)
        {
            this.SetMaxMana(this.currentMaxMana + TickDelta * this.maxManaAcceleration);
        }

        if (this.currentMana < this.currentMaxMana)
        {
            // For example, a delta of 0.5, a speed of 2 and an active acceleration of 50 give 0.5
            // × 2 × 1.5 = 1.5 mana.
            this.AdjustMana(TickDelta * this.currentSpeed.value * this.CalculateManaAcceleration());
        }
    }

    private float CalculateManaAcceleration()
    {
        float acceleration = 1;
        if (accelerationActive)
        {
            // An acceleration of 50 gives (100 + 50) / 100 = 1.5.
            acceleration *= (100 + manaAcceleration) / 100;
        }

        return acceleration;
    }

    private void SetMaxMana(float value)
    {
        this.currentMaxMana = Math.Min(maxMana, Math.Max(0, value));
    }

    public float GetTimeUntillManaReached(float target)
    {
        if (this.currentMana >= target)
        {
            return 0f;
        }
        // This uses the current rate and ignores the cap, so 3 missing mana at a rate of 1.5 gives
        // 2.
        return (target - this.currentMana) / (this.currentSpeed.value * this.CalculateManaAcceleration());
    }
}
