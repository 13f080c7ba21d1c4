using System.Collections.Generic;
using System;
using Ext.Random;

/// <summary>
/// Builds one wave as a list of WaveData from a generation number; SeedMersenneTwister must be
/// called first, since twister stays null until then.
/// </summary>
public class WaveGenerator
{
    private MersenneTwister twister;

    //random instance to get a non-deterministic seeds...
    private System.Random dice = new System.Random();
    
    //Counter to avoid too many Big Green bosses...
    protected uint LastBossGeneration = 0;

    //monsters
    protected enum Enemies
    {
        Basic = 0,
        Shielding,
        Long,
        ReallyLong,
        ReallyReallyLong,
        Boosting,
        BigGreen,
    };

    public WaveGenerator()
    {
    }

    //Seed the twister with any INTEGER
    public void SeedMersenneTwister(int seed)
    {
        twister = new MersenneTwister(seed);
    }

    //Generate a wave
    public List<WaveData> GenerateWave(uint generationIndex)
    {
        List<WaveData> retList = new List<WaveData>();
        // Generation is one-based from here on, so Log(generation) is never Log(0); generation 1
        // gives a log term of 0.
        uint generation = generationIndex + 1;

        //Adjust the parameters according to difficulty / generation
        int MegaQuakeBase = (int)generation / 10;
        int NumberOfEnemiesInGeneration = (int)generation / 5;
        double StunFactor = 1.5;
        double Basedifficulty = 9f + UnityEngine.Mathf.Log((NumberOfEnemiesInGeneration + 1) * 3);
        // Ceiling grows with the tens of the generation: generation 1 gives 10*2*1 = 20,
        // generation 25 gives 10*4*3 = 120, and from generation 120 on it is held at 200.
        uint Maxdifficulty = (uint)UnityEngine.Mathf.Clamp(10 * (MegaQuakeBase + 2) * (MegaQuakeBase + 1), 10, 200);
        // When MegaQuakeBase is below 3 the upper bound is clamped up to 3.
        int verylong = (int)twister.NextUInt32(2, (uint)UnityEngine.Mathf.Clamp(MegaQuakeBase,3,6)); //Randomized super long multiplier
        int quake = (int)twister.NextUInt32(0, 100); //Random value for quake chance
        // Quake chance in percent: 10 plus one per five generations, capped at 20.
        int megafactor = UnityEngine.Mathf.Clamp(10 + NumberOfEnemiesInGeneration, 1, 20); //Adjusted quake chances
        UnityEngine.Debug.Log("================= BASE: " + Basedifficulty + " ==== MAXIMUM: " + Maxdifficulty);
        UnityEngine.Debug.Log("==================== NOPPA: " + quake);

        //Formula to calculate the "difficulty"
        double difficulty = Basedifficulty + StunFactor * UnityEngine.Mathf.Log(generation) * UnityEngine.Mathf.Sin(generation) * UnityEngine.Mathf.Log(generation);

        // No quakes before generation 10, because MegaQuakeBase is 0 until then.
        if (quake < megafactor && MegaQuakeBase > 0)
        {
            //Megaquake
            if (quake < MegaQuakeBase + 2)
            {
                UnityEngine.Debug.Log("======================= MEGAQUAKE ====================");
                difficulty = (MegaQuakeBase + verylong) * (Basedifficulty + StunFactor * UnityEngine.Mathf.Log(generation) * UnityEngine.Mathf.Log(generation));
            }
            else
            {
                UnityEngine.Debug.Log("======================= QUAKE ====================");
                difficulty = 2 * (Basedifficulty + StunFactor * UnityEngine.Mathf.Log(generation) * UnityEngine.Mathf.Log(generation));
            }
        }


        // The cap applies before the floor, so a Basedifficulty above Maxdifficulty would win.
        if (difficulty > Maxdifficulty)
        {
            difficulty = Maxdifficulty;
        }

        if (difficulty < Basedifficulty)
        {
            difficulty = Basedifficulty;
        }
        UnityEngine.Debug.Log("========== GENERATION: " + generation + " ======== DIFFICULTY: " + difficulty);


        //If the minimum generation for an enemy has passed and its long enough since last big boss, 
        //try spawning it once...
        uint MinGen = MinimumGeneration(Enemies.BigGreen);
        // generation - LastBossGeneration is unsigned; LastBossGeneration is only ever set to an
        // earlier or equal generation, so it does not wrap.
        if(MinGen <= generation && generation - LastBossGeneration > MinGen)
        {
            bool tryBigGreen = true;
            int count = 0;
            while (tryBigGreen)
            {
                // Both sides are uint, so this only holds when the product is exactly generation;
                // a product above generation wraps to a large value instead.
                if (generation - MinGen * (count + 1) <= 0)
                {
                    tryBigGreen = false;
                    break;
                }

                if (twister.NextUInt32(0, 1) == 0)
                {
                    WaveData d = new WaveData();
                    d.EnemyID = TypeToId(Enemies.BigGreen);
                    // Math.Min keeps the boss level at 0 below generation 10 and at 1 from then
                    // on.
                    d.Level = Math.Min(1, (int)generation / 10);
                    d.SpawnAngle = 0;
                    d.Distance = 25f;
                    d.isBoss = true;

                    retList.Add(d);
                    // The boss cost can take difficulty below zero, which leaves no budget for the
                    // filler loop.
                    difficulty -= MonsterDifficulty(Enemies.BigGreen);
                    LastBossGeneration = generation;
                    tryBigGreen = false;
                }

                // The loop body runs at most once whatever the roll gives.
                tryBigGreen = false;
            }
        }

        //List of possible enemies and combinations thereof
        List<Enemies> possibleItems = new List<Enemies>();

        //Make sure we have at least one new type of enemy
        while (possibleItems.Count == 0)
        {
            UnityEngine.Debug.Log("========================= BEEN HERE");
            //Try to add new monster options randomly from all of the monsters we can get at this generation!

            //Generate Spawn Monsters Array
            foreach (Enemies e in (Enemies[])Enum.GetValues(typeof(Enemies)))
            {
                if(e == Enemies.BigGreen)
                {
                    //skip
                }
                else
                {
                    if (MinimumGeneration(e) <= generation)
                    {
                        //If the minumum generation has been gone trough, then add it has possible.... Lottery ticket style, but why not? 
                        if (twister.NextUInt32(0, 1) == 0)
                        {
                            possibleItems.Add(e);
                        }
                    }
                }
            }
        }

        // Every picked type spawns once even if its cost goes over the remaining budget.
        for(int i =0; i< possibleItems.Count;i++)
        {
            float dif = MonsterDifficulty(possibleItems[i]);
            retList.Add(ConstructEnemy(possibleItems[i], generation));
            difficulty -= dif;
        }


        // Spends the budget on random picked types; a type is dropped once it costs more than what
        // is left, so the loop ends when the list empties or under 1.05 is left.
        while(difficulty >= 1.05f)
        {
            if (difficulty < 1.05f)
            {
                possibleItems.Clear();
            }
            else
            {
                if(possibleItems.Count == 0)
                {
                    break;
                }

                int spawnableIndex = 0;
                if(possibleItems.Count > 1)
                {
                    // The upper bound passed is Count - 1; whether the last entry can be drawn
                    // depends on NextUInt32's range.
                    spawnableIndex = (int)twister.NextUInt32(0, (uint)(possibleItems.Count - 1));
                }
                
                float dif = MonsterDifficulty(possibleItems[spawnableIndex]);
                
                //how many of these can be spawned...
                uint count = (uint)(difficulty / dif);
                if (count > 0)
                {
                    retList.Add(ConstructEnemy(possibleItems[spawnableIndex], generation));
                    difficulty -= dif;
                }
                else
                {
                    //remove it from the spawnable monsters
                    possibleItems.RemoveAt(spawnableIndex);
                }
            }

        }
        return retList;
    }

    //normalized difficulty
    protected float MonsterDifficulty(Enemies e)
    {
        switch(e)
        {
            case Enemies.Basic:
                return 0.5f;
            case Enemies.Shielding:
                return 3f;
            case Enemies.Long:
                return 4f;
            case Enemies.ReallyLong:
                return 7f;
            case Enemies.Boosting:
                return 10f;
            case Enemies.BigGreen:
                return 20f;
            case Enemies.ReallyReallyLong:
                return 25f;
            default:
                return 1.0f;
        }
    }

    /// <summary>
    /// First generation at which a type can appear; unknown types get uint.MaxValue so they never
    /// appear.
    /// </summary>
    protected uint MinimumGeneration(Enemies e)
    {

        switch (e)
        {
            case Enemies.Basic:
                return 0;
            case Enemies.Shielding:
                return 3;
            case Enemies.Long:
                return 5;
            case Enemies.ReallyLong:
                return 8;
                case Enemies.ReallyReallyLong:
                return 15;
            case Enemies.Boosting:
                return 12;
            case Enemies.BigGreen:
                return 9;
            default:
                return uint.MaxValue;
        }
    }

    //construct enemies with some random properties...
    protected WaveData ConstructEnemy(Enemies e, uint generation)
    {
        WaveData d = new WaveData();

        //Atleast 1, after that shift to next level by 10 generations...
        d.Level = 1 + (int)generation / 10;
        //Map from enum to enemy id...
        d.EnemyID = TypeToId(e);
        d.SpawnAngle = twister.NextUInt32(0, 360);

        //Randomize distance based on enemy type...
        if (e == Enemies.Long || e == Enemies.ReallyLong || e == Enemies.ReallyReallyLong)
        {
            // Long types land 19 to 28 units away; the clamp keeps a larger roll at 28.
            d.Distance = UnityEngine.Mathf.Clamp(18 + twister.NextUInt32(1, 10), 18, 28);
        }
        else if(e == Enemies.Shielding || e == Enemies.BigGreen)
        {
            d.Distance = UnityEngine.Mathf.Clamp(18 + twister.NextUInt32(1, 6) / 2f, 18, 23);
        }
        else
        {
            // 16 plus the roll is clamped up to 18, so low rolls all land at 18.
            d.Distance = UnityEngine.Mathf.Clamp(16 + twister.NextUInt32(1, 40), 18, 40);
        }

        d.isBoss = false;
        if (e == Enemies.Long)
        {
            d.CustomInt = (int)twister.NextUInt32(3,6);
        }
        else if(e == Enemies.ReallyLong)
        {
            d.CustomInt = (int)twister.NextUInt32(10, 20);
        }
        else if (e == Enemies.ReallyReallyLong)
        {
            d.CustomInt = (int)twister.NextUInt32(30, 50);
            //set as boss for drawing colors etc
            d.isBoss = true;
        }
        else if (e == Enemies.BigGreen)
        {
            d.isBoss = true;
        }
        return d;
    }

    //mapping of enemy type to name
    protected string TypeToId(Enemies e)
    {
        switch (e)
        {
            case Enemies.Basic:
                return "Enemy";
            case Enemies.Shielding:
                return "GreenEnemy";
            case Enemies.Long:
                return "RedEnemy";
            case Enemies.ReallyLong:
                return "RedEnemy";
            case Enemies.ReallyReallyLong:
                return "RedEnemy";
            case Enemies.Boosting:
                return "Enemy2";
            case Enemies.BigGreen:
                return "KingGreen";
            default:
                return string.Empty;
        }
    }
}
