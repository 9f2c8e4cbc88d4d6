/*
 * Keeps running gameplay counters for the current profile and turns them into achievement unlocks
 * and leaderboard posts. Game code reaches the live component through Instance() and calls the
 * On... event methods; each one bumps a counter and, once it reaches a threshold, calls
 * Achievements.UnlockAchievement with a flag that is true only on the call that lands exactly on
 * the threshold. OnLoadProfile, OnSaveProfile and OnResetProfile move every counter and the
 * bought-everything flag to and from a profile under matching string keys, so a new counter has to
 * be added to all three. OnMissionFinished posts most totals to leaderboards, and OnMoneyEarned
 * posts its own total on each call.
 */
using UnityEngine;

public class StatsData : MonoBehaviour
{
    /// <summary>
    /// Counters start at zero and are changed only by the event methods, replaced wholesale by
    /// OnLoadProfile, or zeroed by OnResetProfile.
    /// </summary>
    private int m_skillShots = 0;
    private int m_savedScientists = 0;
    private int m_escortedSoldiers = 0;
    private int m_weaponsInstallationsFixed = 0;
    private int m_enemiesKilled = 0;
    private int m_moneyEarned = 0;

    private int m_sentryGunsDeployed = 0;
    private int m_droidsDeployed = 0;
    private int m_missileDronesDeployed = 0;
    private int m_defectantDronesDeployed = 0;

    private int m_grenadeKills = 0;
    private int m_meleeKills = 0;
    private int m_explosionkills = 0;
    private int m_sentryGunKills = 0;
    private int m_missileDroneKills = 0;
    private int m_defectantHit = 0;
    private int m_droidKills = 0;

    private int m_g18Kills = 0;
    private int m_desertEagleKills = 0;
    private int m_uziKills = 0;
    private int m_spas12Kills = 0;
    private int m_aa12Kills = 0;
    private int m_famasKills = 0;
    private int m_ak47Kills = 0;
    private int m_m4a1Kills = 0;
    private int m_g36Kills = 0;
    private int m_mg4Kills = 0;

    /// <summary>
    /// Set by OnEverythingBought and restored by OnLoadProfile, where it re-triggers
    /// PIMP_MY_ARSENAL.
    /// </summary>
    private bool m_everythingBought = false;

    // Singleton instance
    private static StatsData g_instance = null;
    /// <summary>
    /// Returns null until a StatsData has run Awake; if more than one wakes, the last one
    /// overwrites the static and wins.
    /// </summary>
    public static StatsData Instance() { return g_instance; }      

    void Awake()
    {
        g_instance = this;
    }

    // ================= EVENTS ==================
    public void OnSkillShot()
    {
        ++m_skillShots;

        // From the threshold on, the unlock is called on every event, but the flag is true only
        // once: the 20th skill shot passes true, the 21st and later pass false.
        if (m_skillShots >= 20)
        {
            Achievements.UnlockAchievement(Achievements.eAcheivement.SURE_SHOT, m_skillShots == 20);
        }

        if (m_skillShots >= 50)
        {
            Achievements.UnlockAchievement(Achievements.eAcheivement.EAGLE_EYES, m_skillShots == 50);
        }
    }

    public void OnScientistSaved()
    {
        ++m_savedScientists;

        // Same pattern as skill shots, with two tiers at 5 and 25 checked independently, so from
        // 25 on both calls happen on every rescue.
        if (m_savedScientists >= 5)
        {
            Achievements.UnlockAchievement(Achievements.eAcheivement.LIBERATOR, m_savedScientists == 5);
        }

        if (m_savedScientists >= 25)
        {
            Achievements.UnlockAchievement(Achievements.eAcheivement.SAVIOUR, m_savedScientists == 25);
        }
    }

    public void OnSoldiersEscorted(int numSoldiers)
    {
        // Counting one soldier at a time makes each intermediate value pass the checks. With 3
        // escorted and numSoldiers = 4, the count steps through 4, 5, 6 and 7, so the == 5 test
        // fires true at 5. Adding 4 at once would jump straight to 7 and never give true. Zero or
        // negative input leaves the count unchanged.
        while (numSoldiers-- > 0)
        {
            ++m_escortedSoldiers;

            if (m_escortedSoldiers >= 5)
            {
                Achievements.UnlockAchievement(Achievements.eAcheivement.PROTECTOR, m_escortedSoldiers == 5);
            }

            if (m_escortedSoldiers >= 25)
            {
                Achievements.UnlockAchievement(Achievements.eAcheivement.GUARDIAN, m_escortedSoldiers == 25);
            }
        }
    }

    public void OnWeaponsInstallationFixed()
    {
        ++m_weaponsInstallationsFixed;

        // Two independent tiers at 5 and 25, following the same exact-equality flag rule as the
        // other single-step events.
        if (m_weaponsInstallationsFixed >= 5)
        {
            Achievements.UnlockAchievement(Achievements.eAcheivement.HANDYMAN, m_weaponsInstallationsFixed == 5);
        }

        if (m_weaponsInstallationsFixed >= 25)
        {
            Achievements.UnlockAchievement(Achievements.eAcheivement.COLONEL_FIX_IT, m_weaponsInstallationsFixed == 25);
        }
    }

    public void OnEnemyKilled()
    {
        ++m_enemiesKilled;

        // Four tiers at 25, 150, 500 and 2000. Every tier already reached is re-sent with false on
        // each later kill, so at 2000 kills all four calls run.
        if (m_enemiesKilled >= 25)
        {
            Achievements.UnlockAchievement(Achievements.eAcheivement.CADET, m_enemiesKilled == 25);
        }

        if (m_enemiesKilled >= 150)
        {
            Achievements.UnlockAchievement(Achievements.eAcheivement.PRIVATE, m_enemiesKilled == 150);
        }

        if (m_enemiesKilled >= 500)
        {
            Achievements.UnlockAchievement(Achievements.eAcheivement.CAPTAIN, m_enemiesKilled == 500);
        }

        if (m_enemiesKilled >= 2000)
        {
            Achievements.UnlockAchievement(Achievements.eAcheivement.COMMANDO, m_enemiesKilled == 2000);
        }
    }

    public void OnMoneyEarned(int money)
    {
        // Money arrives in arbitrary amounts, so an equality test could skip the threshold. The
        // crossing is found by comparing the totals before and after. For example, 499,000 plus
        // 2,000 gives preEarned below and the new total above 500,000, so the unlock fires once
        // with true. Later calls start at 500,000 or more and skip it. A negative amount lowers
        // the total.
        int preEarned = m_moneyEarned;
        m_moneyEarned += money;

        if (m_moneyEarned >= 500000 && preEarned < 500000)
        {
            Achievements.UnlockAchievement(Achievements.eAcheivement.MONEY_BAGS, true);
        }

        // Posts the running lifetime total, not the amount just earned, on every call.
        Leaderboards.Post(Leaderboards.eLeaderboard.CREDITS_EARNED, m_moneyEarned);
    }

    public void OnSpecialWeaponDeployed(DroneSpecialWeapon.eWeaponType weapon)
    {
        // A weapon type other than these four changes no counter but still runs the combined check
        // below.
        if (weapon == DroneSpecialWeapon.eWeaponType.SENTRY_GUN)
        {
            ++m_sentryGunsDeployed;
        }
        else if (weapon == DroneSpecialWeapon.eWeaponType.DROID)
        {
            ++m_droidsDeployed;
        }
        else if (weapon == DroneSpecialWeapon.eWeaponType.MISSILE_DRONE)
        {
            ++m_missileDronesDeployed;
        }
        else if (weapon == DroneSpecialWeapon.eWeaponType.DEFECTANT_DRONE)
        {
            ++m_defectantDronesDeployed;
        }

        // Check for master at arm achievement
        if (m_sentryGunsDeployed >= 10 && m_droidsDeployed >= 10 && m_missileDronesDeployed >= 10 && m_defectantDronesDeployed >= 10)
        {
            Achievements.UnlockAchievement(Achievements.eAcheivement.MASTER_AT_ARMS, false);
        }
    }

    public void OnGrenadeKill(int numKills)
    {
        // Loops per kill for the same reason as OnSoldiersEscorted: a multi-kill must still land
        // on exactly 50 for the true flag.
        while (numKills-- > 0)
        {
            ++m_grenadeKills;

            if (m_grenadeKills >= 50)
            {
                Achievements.UnlockAchievement(Achievements.eAcheivement.GRENADIER, m_grenadeKills == 50);
            }
        }
    }

    public void OnMeleeKill()
    {
        ++m_meleeKills;

        if (m_meleeKills >= 50)
        {
            Achievements.UnlockAchievement(Achievements.eAcheivement.PUGILIST, m_meleeKills == 50);
        }
    }

    public void OnExplosionKill(int numKills)
    {
        // Per-kill loop so that a blast killing several enemies still passes through 25 exactly.
        while (numKills-- > 0)
        {
            ++m_explosionkills;

            if (m_explosionkills >= 25)
            {
                Achievements.UnlockAchievement(Achievements.eAcheivement.DESTROYER, m_explosionkills == 25);
            }
        }
    }

    public void OnSentryGunKill()
    {
        // Single-step counter with one tier at 100. The missile drone, droid and defectant
        // counters below follow the same rule.
        ++m_sentryGunKills;

        if (m_sentryGunKills >= 100)
        {
            Achievements.UnlockAchievement(Achievements.eAcheivement.GUNISHMENT, m_sentryGunKills == 100);
        }
    }

    public void OnMissileDroneKill(int numKills)
    {
        // Loops per kill like the grenade and explosion handlers, since one missile can account
        // for several kills.
        while (numKills-- > 0)
        {
            ++m_missileDroneKills;

            if (m_missileDroneKills >= 100)
            {
                Achievements.UnlockAchievement(Achievements.eAcheivement.ARMAGEDDON, m_missileDroneKills == 100);
            }
        }
    }

    public void OnDefectantHit()
    {
        ++m_defectantHit;

        if (m_defectantHit >= 100)
        {
            Achievements.UnlockAchievement(Achievements.eAcheivement.FORSAKEN, m_defectantHit == 100);
        }
    }

    public void OnDroidKill()
    {
        ++m_droidKills;

        if (m_droidKills >= 100)
        {
            Achievements.UnlockAchievement(Achievements.eAcheivement.ROLLING_THUNDER, m_droidKills == 100);
        }
    }

    public void OnGunKill(string gunName)
    {
        // Matches by suffix of the gun name, so any prefix is ignored. A name matching none of the
        // ten suffixes changes nothing, and a null name throws on EndsWith. "MiniUzi" feeds
        // m_uziKills and "Striker" feeds m_aa12Kills. The pre-increment inside each condition
        // counts the kill before comparing, and thresholds rise per gun from 25 to 60.
        if (gunName.EndsWith("G18"))
        {
            if (++m_g18Kills >= 25)
            {
                Achievements.UnlockAchievement(Achievements.eAcheivement.G18_MASTER, m_g18Kills == 25);
            }
        }
        else if (gunName.EndsWith("DesertEagle"))
        {
            if (++m_desertEagleKills >= 30)
            {
                Achievements.UnlockAchievement(Achievements.eAcheivement.DESERT_EAGLE_MASTER, m_desertEagleKills == 30);
            }
        }
        else if (gunName.EndsWith("MiniUzi"))
        {
            if (++m_uziKills >= 35)
            {
                Achievements.UnlockAchievement(Achievements.eAcheivement.UZI_LOVER, m_uziKills == 35);
            }
        }
        else if (gunName.EndsWith("SPAS12"))
        {
            if (++m_spas12Kills >= 40)
            {
                Achievements.UnlockAchievement(Achievements.eAcheivement.SPAS12_MASTER, m_spas12Kills == 40);
            }
        }
        else if (gunName.EndsWith("Striker"))
        {
            if (++m_aa12Kills >= 45)
            {
                Achievements.UnlockAchievement(Achievements.eAcheivement.AA12_MASTER, m_aa12Kills == 45);
            }
        }
        else if (gunName.EndsWith("FAMAS"))
        {
            if (++m_famasKills >= 40)
            {
                Achievements.UnlockAchievement(Achievements.eAcheivement.FAMAS_MASTER, m_famasKills == 40);
            }
        }
        else if (gunName.EndsWith("AK47"))
        {
            if (++m_ak47Kills >= 45)
            {
                Achievements.UnlockAchievement(Achievements.eAcheivement.AK47_MASTER, m_ak47Kills == 45);
            }
        }
        else if (gunName.EndsWith("M4A1"))
        {
            if (++m_m4a1Kills >= 50)
            {
                Achievements.UnlockAchievement(Achievements.eAcheivement.M4A1_MASTER, m_m4a1Kills == 50);
            }
        }
        else if (gunName.EndsWith("G36"))
        {
            if (++m_g36Kills >= 55)
            {
                Achievements.UnlockAchievement(Achievements.eAcheivement.G36_MASTER, m_g36Kills == 55);
            }
        }
        else if (gunName.EndsWith("MG4"))
        {
            if (++m_mg4Kills >= 60)
            {
                Achievements.UnlockAchievement(Achievements.eAcheivement.MG4_MASTER, m_mg4Kills == 60);
            }
        }
    }

    public void OnLoadProfile(LoadProfileUtil profile)
    {
        // Each key must match the one written in OnSaveProfile character for character, for
        // example "Explosionkills" with a lower-case k, or the saved value will not be found. The
        // result is cast straight to int.
        m_skillShots = (int)profile.GetValue("SkillShots", typeof(int));
        m_savedScientists = (int)profile.GetValue("SavedScientists", typeof(int));
        m_escortedSoldiers = (int)profile.GetValue("EscortedSoldiers", typeof(int));
        m_weaponsInstallationsFixed = (int)profile.GetValue("WeaponsInstallationsFixed", typeof(int));
        m_enemiesKilled = (int)profile.GetValue("EnemiesKilled", typeof(int));
        m_moneyEarned = (int)profile.GetValue("MoneyEarned", typeof(int));

        m_sentryGunsDeployed = (int)profile.GetValue("SentryGunsDeployed", typeof(int));
        m_droidsDeployed = (int)profile.GetValue("DroidsDeployed", typeof(int));
        m_missileDronesDeployed = (int)profile.GetValue("MissileDronesDeployed", typeof(int));
        m_defectantDronesDeployed = (int)profile.GetValue("DefectantDronesDeployed", typeof(int));

        m_grenadeKills = (int)profile.GetValue("GrenadeKills", typeof(int));
        m_meleeKills = (int)profile.GetValue("MeleeKills", typeof(int));
        m_explosionkills = (int)profile.GetValue("Explosionkills", typeof(int));
        m_sentryGunKills = (int)profile.GetValue("SentryGunKills", typeof(int));
        m_missileDroneKills = (int)profile.GetValue("MissileDroneKills", typeof(int));
        m_defectantHit = (int)profile.GetValue("DefectantHit", typeof(int));
        m_droidKills = (int)profile.GetValue("DroidKills", typeof(int));

        m_g18Kills = (int)profile.GetValue("G18Kills", typeof(int));	
        m_desertEagleKills = (int)profile.GetValue("DesertEagleKills", typeof(int));		
        m_uziKills = (int)profile.GetValue("UziKills", typeof(int));
        m_spas12Kills = (int)profile.GetValue("Spas12Kills", typeof(int));
        m_aa12Kills = (int)profile.GetValue("AA12Kills", typeof(int));
        m_famasKills = (int)profile.GetValue("FamasKills", typeof(int));
        m_ak47Kills = (int)profile.GetValue("AK47Kills", typeof(int));	
        m_m4a1Kills = (int)profile.GetValue("M4A1Kills", typeof(int));	
        m_g36Kills = (int)profile.GetValue("G36Kills", typeof(int));	
        m_mg4Kills = (int)profile.GetValue("MG4Kills", typeof(int));

        m_everythingBought = (bool)profile.GetValue("everythingBought", typeof(bool));

        // Only these two achievements are re-sent from the restored state, both with false. The
        // counter-based achievements are re-checked only when their next event arrives.
        if (m_moneyEarned >= 500000)
        {
            Achievements.UnlockAchievement(Achievements.eAcheivement.MONEY_BAGS, false);
        }

        if (m_everythingBought)
        {
            Achievements.UnlockAchievement(Achievements.eAcheivement.PIMP_MY_ARSENAL, false);
        }
    }

    /// <summary>
    /// Writes the same 27 counters and one flag that OnLoadProfile reads, under identical keys.
    /// </summary>
    public void OnSaveProfile(SaveProfileUtil profile)
    {
        profile.AddValue<int>("SkillShots", m_skillShots);
        profile.AddValue<int>("SavedScientists", m_savedScientists);
        profile.AddValue<int>("EscortedSoldiers", m_escortedSoldiers);
        profile.AddValue<int>("WeaponsInstallationsFixed", m_weaponsInstallationsFixed);
        profile.AddValue<int>("EnemiesKilled", m_enemiesKilled);
        profile.AddValue<int>("MoneyEarned", m_moneyEarned);

        profile.AddValue<int>("SentryGunsDeployed", m_sentryGunsDeployed);
        profile.AddValue<int>("DroidsDeployed", m_droidsDeployed);
        profile.AddValue<int>("MissileDronesDeployed", m_missileDronesDeployed);
        profile.AddValue<int>("DefectantDronesDeployed", m_defectantDronesDeployed);

        profile.AddValue<int>("GrenadeKills", m_grenadeKills);
        profile.AddValue<int>("MeleeKills", m_meleeKills);
        profile.AddValue<int>("Explosionkills", m_explosionkills);
        profile.AddValue<int>("SentryGunKills", m_sentryGunKills);
        profile.AddValue<int>("MissileDroneKills", m_missileDroneKills);
        profile.AddValue<int>("DefectantHit", m_defectantHit);
        profile.AddValue<int>("DroidKills", m_droidKills);

        profile.AddValue<int>("G18Kills", m_g18Kills);
        profile.AddValue<int>("DesertEagleKills", m_desertEagleKills);
        profile.AddValue<int>("UziKills", m_uziKills);
        profile.AddValue<int>("Spas12Kills", m_spas12Kills);
        profile.AddValue<int>("AA12Kills", m_aa12Kills);	
        profile.AddValue<int>("FamasKills", m_famasKills);
        profile.AddValue<int>("AK47Kills", m_ak47Kills);	
        profile.AddValue<int>("M4A1Kills", m_m4a1Kills);	
        profile.AddValue<int>("G36Kills", m_g36Kills);
        profile.AddValue<int>("MG4Kills", m_mg4Kills);

        profile.AddValue<bool>("everythingBought", m_everythingBought);	
    }

    /// <summary>
    /// Clears counters only. It unlocks and posts nothing, and it leaves the Instance() reference
    /// in place.
    /// </summary>
    public void OnResetProfile()
    {
        m_skillShots = 0;
        m_savedScientists = 0;
        m_escortedSoldiers = 0;
        m_weaponsInstallationsFixed = 0;
        m_enemiesKilled = 0;
        m_moneyEarned = 0;

        m_sentryGunsDeployed = 0;
        m_droidsDeployed = 0;
        m_missileDronesDeployed = 0;
        m_defectantDronesDeployed = 0;

        m_grenadeKills = 0;
        m_meleeKills = 0;
        m_explosionkills = 0;
        m_sentryGunKills = 0;
        m_missileDroneKills = 0;
        m_defectantHit = 0;
        m_droidKills = 0;

        m_g18Kills = 0;
        m_desertEagleKills = 0;
        m_uziKills = 0;
        m_spas12Kills = 0;
        m_aa12Kills = 0;
        m_famasKills = 0;
        m_ak47Kills = 0;
        m_m4a1Kills = 0;
        m_g36Kills = 0;
        m_mg4Kills = 0;

        m_everythingBought = false;
    }

    public void OnEverythingBought()
    {
        // Unlocks with true on every call, then records the flag so that a later load can re-send
        // the unlock.
        Achievements.UnlockAchievement(Achievements.eAcheivement.PIMP_MY_ARSENAL, true);
        m_everythingBought = true;
    }

    /// <summary>
    /// Posts seven totals: the six basic counters except money, which OnMoneyEarned posts itself,
    /// plus one combined figure. Defectant hits, per-gun kills, grenade kills and melee kills are
    /// not posted here.
    /// </summary>
    void OnMissionFinished(MissionResults results)
    {
        // Post leaderboards
        Leaderboards.Post(Leaderboards.eLeaderboard.SKILL_SHOTS, m_skillShots);
        Leaderboards.Post(Leaderboards.eLeaderboard.SCIENTISTS_SAVED, m_savedScientists);
        Leaderboards.Post(Leaderboards.eLeaderboard.SOLDIERS_ESCORTED, m_escortedSoldiers);
        Leaderboards.Post(Leaderboards.eLeaderboard.WEAPONS_INSTALLATIONS_REPAIRED, m_weaponsInstallationsFixed);
        Leaderboards.Post(Leaderboards.eLeaderboard.ENEMIES_KILLED, m_enemiesKilled);
        Leaderboards.Post(Leaderboards.eLeaderboard.EXPLOSIVE_KILLS, m_explosionkills);
        // Combined special-weapon score. For example, 40 sentry, 25 missile drone and 10 droid
        // kills post 75. Defectant hits are not part of the sum.
        Leaderboards.Post(Leaderboards.eLeaderboard.SPECIAL_WEAPON_KILLS, m_sentryGunKills + m_missileDroneKills + m_droidKills);
    }
}
