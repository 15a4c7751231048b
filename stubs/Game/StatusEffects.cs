// Stand-in for the game (global namespace): a plain replacement written from the mod's calls, not the game's code.
// Status effects and the per-character status-effect manager.
// Caller-driven behaviour:
//   SEMan (Character.GetSEMan()):
//     StatusEffect AddStatusEffect(StatusEffect template, bool resetTime = false)
//          an effect with the same NameHash already active: resets its timer when resetTime, returns it;
//          otherwise calls template.CanAdd(m_character) (false: adds nothing, returns null) and adds a copy
//          (named "<template name>(Clone)", same NameHash) with m_character set and the timer at 0.
//     bool RemoveStatusEffect(StatusEffect se, bool quiet = false)   the active instance, or the active one with
//          the same NameHash; the removed copy is destroyed.
//     StatusEffect GetStatusEffect(int nameHash); List<StatusEffect> GetStatusEffects() (the live list).
//     Update(float dt)  ticks every effect (UpdateStatusEffect(dt)) then removes those whose IsDone().
//     ModifyHealthRegen / ModifyStaminaRegen / ModifyEitrRegen(ref float regen): the game's regen computation;
//          calls the same method of each active SE_Stats in turn.
//   StatusEffect: m_time = seconds since added; IsDone() = m_ttl > 0 && m_time >= m_ttl (m_ttl 0 = no limit).
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class StatusEffect : ScriptableObject
{
    public string m_name = "";
    public string m_tooltip = "";
    public string m_category = "";
    public Sprite m_icon;
    public float m_ttl;
    public bool m_hidden;
    public Character m_character;
    /// <summary>Seconds since the effect was added (or its timer reset).</summary>
    public float m_time;

    /// <summary>Hash of the object name without any "(Clone)" suffix, so a copy hashes as its template.</summary>
    public int NameHash()
    {
        string baseName = name ?? "";
        if (baseName.EndsWith("(Clone)")) baseName = baseName.Substring(0, baseName.Length - "(Clone)".Length);
        return baseName.GetStableHashCode();
    }

    public virtual bool CanAdd(Character character) => true;
    public virtual bool IsDone() => m_ttl > 0f && m_time >= m_ttl;
    public virtual string GetTooltipString() => m_tooltip ?? "";
    public virtual void Setup(Character character) => m_character = character;
    public virtual void UpdateStatusEffect(float dt) => m_time += dt;
    public void ResetTime() => m_time = 0f;

    /// <summary>An engine copy of this effect (same type and field values), named "&lt;name&gt;(Clone)".</summary>
    public StatusEffect CreateCopy() => Instantiate(this);
}

public class SE_Stats : StatusEffect
{
    public float m_healthRegenMultiplier = 1f;
    public float m_staminaRegenMultiplier = 1f;
    public float m_eitrRegenMultiplier = 1f;
    public float m_runStaminaDrainModifier;
    public float m_jumpStaminaUseModifier;
    public float m_attackStaminaUseModifier;
    public float m_dodgeStaminaUseModifier;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual void ModifyHealthRegen(ref float regenMultiplier) => regenMultiplier *= m_healthRegenMultiplier;
    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual void ModifyStaminaRegen(ref float staminaRegen) => staminaRegen *= m_staminaRegenMultiplier;
    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual void ModifyEitrRegen(ref float eitrRegen) => eitrRegen *= m_eitrRegenMultiplier;

    public virtual void ModifyRunStaminaDrain(float baseDrain, ref float drain, Vector3 dir, bool minZero = true)
    {
        drain += baseDrain * m_runStaminaDrainModifier;
        if (minZero && drain < 0f) drain = 0f;
    }
    public virtual void ModifyJumpStaminaUsage(float baseStaminaUse, ref float staminaUse) => staminaUse += baseStaminaUse * m_jumpStaminaUseModifier;
    public virtual void ModifyAttackStaminaUsage(float baseStaminaUse, ref float staminaUse) => staminaUse += baseStaminaUse * m_attackStaminaUseModifier;
    public virtual void ModifyDodgeStaminaUsage(float baseStaminaUse, ref float staminaUse) => staminaUse += baseStaminaUse * m_dodgeStaminaUseModifier;
}

public class SE_Rested : SE_Stats
{
    public float m_baseTTL = 300f;
    public float m_TTLPerComfortLevel = 60f;
}

public class SEMan
{
    private readonly List<StatusEffect> m_statusEffects = new List<StatusEffect>();
    public Character m_character;
    public ZNetView m_nview;

    public SEMan(Character character, ZNetView nview) { m_character = character; m_nview = nview; }

    public List<StatusEffect> GetStatusEffects() => m_statusEffects;

    public StatusEffect GetStatusEffect(int nameHash)
    {
        foreach (StatusEffect se in m_statusEffects) if (se && se.NameHash() == nameHash) return se;
        return null;
    }

    public StatusEffect AddStatusEffect(StatusEffect statusEffect, bool resetTime = false)
    {
        if (!statusEffect) return null;
        StatusEffect active = GetStatusEffect(statusEffect.NameHash());
        if (active)
        {
            if (resetTime) active.ResetTime();
            return active;
        }
        if (!statusEffect.CanAdd(m_character)) return null;
        StatusEffect copy = statusEffect.CreateCopy();
        copy.Setup(m_character);
        copy.ResetTime();
        m_statusEffects.Add(copy);
        return copy;
    }

    public bool RemoveStatusEffect(StatusEffect se, bool quiet = false)
    {
        if (!se) return false;
        StatusEffect active = m_statusEffects.Contains(se) ? se : GetStatusEffect(se.NameHash());
        if (!active) return false;
        m_statusEffects.Remove(active);
        UnityEngine.Object.Destroy(active);
        return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Update(float dt)
    {
        m_statusEffects.RemoveAll(se => !se);
        foreach (StatusEffect se in m_statusEffects.ToArray()) se.UpdateStatusEffect(dt);
        foreach (StatusEffect se in m_statusEffects.ToArray())
            if (se.IsDone()) { m_statusEffects.Remove(se); UnityEngine.Object.Destroy(se); }
    }

    public void ModifyHealthRegen(ref float regen) { foreach (StatusEffect se in m_statusEffects.ToArray()) if (se is SE_Stats s && s) s.ModifyHealthRegen(ref regen); }
    public void ModifyStaminaRegen(ref float regen) { foreach (StatusEffect se in m_statusEffects.ToArray()) if (se is SE_Stats s && s) s.ModifyStaminaRegen(ref regen); }
    public void ModifyEitrRegen(ref float regen) { foreach (StatusEffect se in m_statusEffects.ToArray()) if (se is SE_Stats s && s) s.ModifyEitrRegen(ref regen); }
}
