using UnityEngine;
using System.Collections.Generic;

public class Challenge : MonoBehaviour
{
    public const int countChallenges = 30;          // number of sequentially "randomized" challenges
    public const int countAchievements = 26;        // number of secondary challenges/achievements that must be placed at end of challenge IDs

    static Challenge challenge;

    public UISprite icon;
    public UILabel description;
    public UILabel header;
    public UISprite badge;
    public string silverName;
    public string goldName;

    /// <summary>
    /// Progress targets indexed the same way as challengeProg. Entries 0-29 belong to the
    /// sequential challenges and entries 30-55 to achievements 0-25. The achievement tail must keep
    /// the order of achievementName, achievementIDFree, achievementID and the achievement part of
    /// challengeView.
    /// </summary>
    public static int[] progNeed = new int[] {
          1,//"build a trap on three different floors",        //0
          1,//"kill an adventurer who is using the upstairs",  //1
         50,//"kill 50 knights",       //2           

          1,//"don't build a trap or use a minion on the bottom floor",        //3
          1,//"don't let the princess ever get captured (or rescue her)",      //4           
         10,//"freeze 10 knights in the air conditioner",                     //5
         50,//"feed 50 knights to the baby dragon minion",                    //6
         10,//"smash 10 knights with the Big Stomper working at full capacity",//7
          
          1,//"don't build a trap or use a minion on the red floors",         //8
          1,//"don't use spikes or crossbows",                                 //9
          1,//"only one trap or minion at a time per floor",                  //10
         15,//"kill 15 ninjas at some point",                                 //11
          6,//"operate 6 RGB generators at the same time",                    //12
          
          1,//"don't use any trap except minions and bombs",                  //13
          5,//"kill 5 sexy knights at some point",                            //14
         15,//"make 15 knights fall into trap door",                          //15 
         1000,//"reach 1000 gold",                                            //16
          
          1,//"don't use any automatic traps",                                //17
         20,//"burn a 20 knights in the fire",                                //18 
          1,//"don't use any floor traps",                                    //19
         5, //"have 5 knights on the treadmill at once",                      //20
         15, //"make 15 knights bounce off the boot",                          //21  
          
          1,//"survive 3 minutes without killing anyone",                      //22
          1,//"keep the princess on the lowest floor",                         //23
          1,//"only use wall decorations or ceiling decorations",              //24
         20, //"kill 20 knights with the Super Space Lasers",                  //25 
         20, //"zap 20 knights",                                               //26 
          
          1,//"don't let the princess be captured (Multi Crown Mode or Endless)",              //27
          1,//"don't build on red or green tiles (Multi Crown Mode or Endless)",               //28
          1,//"use four unique torture devices (Multi Crown Mode or Endless)",                 //29

        //achievements:  must be in order of achievementName[]
        1, //"build more floor",          //0
        1, //"build another shelf",        //1
        1, //"defeat the adventurer",      //2
        1, //"recapture the princess",     //3
        1, //"defeat the sexy knight",     //4
        1, //"unlock chapter 2",           //5
        1,//"defeat the commander",       //6
        1,//"kill a superhero",           //7
        1,//"unlock chapter 3",           //8
        1,//"upgrade one trap",           //9
        
        500,//"kill 500 knights",        //10
        1, //"crown a level",              //11
        1,//"unlock endless mode",        //12
        1,//"upgrade 10 traps",           //13
        1,//"unlock all the traps",       //14
        
        1, //"upgrade all traps",         //15
        1,//"survive an Endless Mode night without the princess getting captured",         //16
        1,//"survive 5 Endless Mode nights",      //17
        1,//"crown all the levels",      //18
        1,//"go past 50 floors in Endless Mode",      //19
        
        1,//"unlock the overtime stage",            //20
        1,//"kill a lifeguard",                     //21
        50,//"crush 50 knights with boulders",      //22
        1,//"kill a marine",                         //23
        1//"crown a level with a random trap shelf"           //24
        , 1  //"crown an overtime level without powerups"          //25
    };
    public static bool[] achievementUnlocked = new bool[countAchievements];
    /// <summary>
    /// One shared progress array. Achievement n lives at index countChallenges + n, for example 32
    /// is achievement 2, "defeat the adventurer". Write saves all 56 entries.
    /// </summary>
    public static int[] challengeProg = new int[countChallenges + countAchievements];
    static bool[] challengeCompleteEver = new bool[countChallenges];//(participated in)

    public static bool[] challengeComplete = new bool[countChallenges];
    /// <summary>
    /// Always holds three challenge ids. IsActive, ChallengeActiveIndex and CheckComplete scan
    /// exactly three slots.
    /// </summary>
    public static int[] challengeActive = new int[] { 0, 1, 2 };

    static readonly int[] challengeActiveInitial = new int[] { 0, 1, 2 };

    static string[] achievementName = new string[] 
    {
        "别多管闲事",         //achievement_D_0
        "比邪恶更邪恶",           //achievement_D_1
        "末日神殿",          //achievement_D_2
        "全面回忆",           //achievement_D_3
        "看起来很好",         //achievement_D_4
        "死亡小铲刀",         //achievement_D_5
        "灾难士兵",       //achievement_D_6
        "成王败寇",         //achievement_D_7
        "地下城之争",        //achievement_D_8
        "邪恶的进阶",  //achievement_D_9

        "所向披靡",     //achievement_D_10
        "灾难之王",     //achievement_D_11
        "无尽骑士",     //achievement_D_12
        "全副武装",   //achievement_D_13
        "无尽深渊",   //achievement_D_14

        "最高警戒",   //achievement_D_15
        "坚贞不渝",   //achievement_D_16
        "大BOSS",     //achievement_D_17
        "加冕之路",     //achievement_D_18
        "使敌人俯首称臣",   //achievement_D_19

        "嗜杀夏日",       //achievement_D_20
        "水下威胁",         //achievement_D_21
        "厄运巨石",       //achievement_D_22
        "熊孩子",  //achievement_D_23
        "花样作死",   //achievement_D_24

        "双城记",   //achievement_D_25
    };

    static string[] achievementIDFree = new string[]
    {
        "ACHIEVEMENT_ID_FREE_00",
        "ACHIEVEMENT_ID_FREE_01",
        "ACHIEVEMENT_ID_FREE_02",
        "ACHIEVEMENT_ID_FREE_03",
        "ACHIEVEMENT_ID_FREE_04",
        "ACHIEVEMENT_ID_FREE_05",
        "ACHIEVEMENT_ID_FREE_06",
        "ACHIEVEMENT_ID_FREE_07",
        "ACHIEVEMENT_ID_FREE_08",
        "ACHIEVEMENT_ID_FREE_09",

        "ACHIEVEMENT_ID_FREE_10",
        "ACHIEVEMENT_ID_FREE_11",
        "ACHIEVEMENT_ID_FREE_12",
        "ACHIEVEMENT_ID_FREE_13",
        "ACHIEVEMENT_ID_FREE_14",

        "ACHIEVEMENT_ID_FREE_15",
        "ACHIEVEMENT_ID_FREE_16",
        "ACHIEVEMENT_ID_FREE_17",
        "ACHIEVEMENT_ID_FREE_18",
        "ACHIEVEMENT_ID_FREE_19",

        "ACHIEVEMENT_ID_FREE_20",
        "ACHIEVEMENT_ID_FREE_21",
        "ACHIEVEMENT_ID_FREE_22",
        "ACHIEVEMENT_ID_FREE_23",
        "ACHIEVEMENT_ID_FREE_24",

        "ACHIEVEMENT_ID_FREE_25"
    };


    static string[] achievementID = new string[]
    { //paid builds
        "ACHIEVEMENT_ID_PAID_00",
        "ACHIEVEMENT_ID_PAID_01",
        "ACHIEVEMENT_ID_PAID_02",
        "ACHIEVEMENT_ID_PAID_03",
        "ACHIEVEMENT_ID_PAID_04",
        "ACHIEVEMENT_ID_PAID_05",
        "ACHIEVEMENT_ID_PAID_06",
        "ACHIEVEMENT_ID_PAID_07",
        "ACHIEVEMENT_ID_PAID_08",
        "ACHIEVEMENT_ID_PAID_09",
        "ACHIEVEMENT_ID_PAID_10",
        "ACHIEVEMENT_ID_PAID_11",
        "ACHIEVEMENT_ID_PAID_12",
        "ACHIEVEMENT_ID_PAID_13",
        "ACHIEVEMENT_ID_PAID_14",
        "ACHIEVEMENT_ID_PAID_15",
        "ACHIEVEMENT_ID_PAID_16",
        "ACHIEVEMENT_ID_PAID_17",
        "ACHIEVEMENT_ID_PAID_18",
        "ACHIEVEMENT_ID_PAID_19",
        "ACHIEVEMENT_ID_PAID_20",
        "ACHIEVEMENT_ID_PAID_21",
        "ACHIEVEMENT_ID_PAID_22",
        "ACHIEVEMENT_ID_PAID_23",
        "ACHIEVEMENT_ID_PAID_24",
        "ACHIEVEMENT_ID_PAID_25"
    };

    public static ChalView[] challengeView = new ChalView[]
    {
        new ChalView("icons_challenges_woodspikes","在三个不同的楼层上安装陷阱"),
        new ChalView("icons_challenges_ladder","击杀一个正在爬楼梯的英雄"),
        new ChalView("icons_challenges_knight","累计击杀50个英雄"),

        new ChalView("icons_challenges_mailbox","不要放置陷阱或是佣兵在最低楼层上"),
        new ChalView("icons_challenges_princess","不要让公主被抓到"),
        new ChalView("icons_challenges_ac","使用冷冻机冰冻10个英雄"), //air conditioner
        new ChalView("icons_challenges_minion","给小恶魔喂50个英雄"),
        new ChalView("icons_challenges_stomper","使用大秤砣碾碎10个英雄"),

        new ChalView("icons_challenges_candleabra","不要放置陷阱或是佣兵在红色的楼层上"),
        new ChalView("icons_challenges_harpoon","不要使用地刺或是连弩"),
        new ChalView("icons_challenges_castle","在每一层中同时只使用一个陷阱或者是佣兵"),
        new ChalView("icons_challenges_ninja","在任意关卡中总计击杀15个忍者英雄"),
        new ChalView("icons_challenges_generator","同时运作6台资源制造器"),

        new ChalView("icons_challenges_minion","只使用小恶魔和炸弹恶魔完成一个关卡"),
        new ChalView("icons_challenges_sexyknight","在任意关卡中总计击杀5个性感的骑士"),
        new ChalView("icons_challenges_trapdoor","将15个英雄丢进活板门"),
        new ChalView("icons_challenges_scream","资源数量达到1000"),
        
        new ChalView("icons_challenges_stomper","只使用手动陷阱完成一个关卡"),
        new ChalView("icons_challenges_fire","将20个英雄点着火"),
        new ChalView("icons_challenges_woodspikes","不使用地面建造类陷阱完成一个关卡"),
        new ChalView("icons_challenges_treadmill","使5个英雄同时在跑步机上锻炼"),
        new ChalView("icons_challenges_boot","用大脚踢飞15个英雄"),
        
        new ChalView("icons_challenges_knight","不击杀任何英雄的情况下存活3分钟"),
        new ChalView("icons_challenges_princess","在公主留在最底楼层的时候完成一个关卡"),
        new ChalView("icons_challenges_stomper","使用墙壁和天花板类陷阱完成一个关卡"),
        new ChalView("icons_challenges_laser","使用激光大炮击杀20个英雄"),
        new ChalView("icons_challenges_zapper","电死20个英雄"),

        new ChalView("icons_challenges_screammachine","主关卡或无尽模式：公主不被逮住"),
        new ChalView("icons_challenges_castle","主关卡或无尽模式：不放置任何东西在绿色或红色楼层上面"),
        new ChalView("icons_challenges_evilstein","主关卡或无尽模式：使用4个陷阱完成一个关卡"),
        //achievements:
        new ChalView("icons_achievements_mindyourmanor","让你城堡更上一层楼"),
        new ChalView("icons_achievements_moreeviler","给你的陷阱架增加一个卡槽"),
        new ChalView("icons_achievements_templeofdoombad","击败冒险家"),
        new ChalView("icons_achievements_royalrecall","在英雄营救公主的过程中重新捕获公主"),
        
        new ChalView("icons_achievements_lookingood","击败性感的骑士"),
        new ChalView("icons_achievements_diescraper","解锁第二章"),
        new ChalView("icons_achievements_soldierofmisfortune","碾压指挥官"),
        new ChalView("icons_achievements_manofteal","击杀超级英雄"),
        new ChalView("icons_achievements_dungeondilemma","解锁第三章"),
        
        new ChalView("icons_achievements_evilenhancement","将一个陷阱升至满级"),
        new ChalView("icons_achievements_breakbad","击败500个讨厌的英雄"),
        new ChalView("icons_achievements_masterofdisaster","加冕一个关卡"),
        new ChalView("icons_achievements_endlessknights","解锁无尽模式"),
        new ChalView("icons_achievements_deviousdevices","将10个陷阱升至满级"),
        
        new ChalView("icons_achievements_plethoraofpain","解锁所有陷阱"),
        new ChalView("icons_achievements_trapocalypse","将所有陷阱升至满级"),
        new ChalView("icons_achievements_consistentcaptor","在无尽模式中完成一个公主不被逮住的夜晚"),
        new ChalView("icons_achievements_thebigboss","在无尽模式中完成5个夜晚"),
        new ChalView("icons_achievements_hailtothekingbaby","加冕所有关卡"),
        
        new ChalView("icons_achievements_kneelbeforeevilstein","末日城堡中达到50层"),
        new ChalView("icons_achievements_summerslaycation","解锁奖励关卡：嗜杀夏日"),
        new ChalView("icons_achievements_hasslethehoff","清点救生员"),
        new ChalView("icons_achievements_badtothestone","使用死亡巨石碾压50个英雄"),
        new ChalView("icons_achievements_disasterchief","中立银河战士"),
        
        new ChalView("icons_achievements_villaniousvariety","使用随机的陷阱架加冕一个主关卡"),
        new ChalView("icons_achievements_dualprincessdefense","不使用强力道具加冕一个嗜杀夏日的关卡"),
    };

    static List<int> floorsWithTraps = new List<int>(3);
    static bool lowestFloorHasTraps = false;
    static bool princessPickedUp = false;
    static bool trapOnRedFloor = false;
    static bool spikesOrCrossbowUsed = false;
    static bool twoOrMorePerFloor = false;
    static bool nonMinionUsed = false;
    static bool nonManualUsed = false;
    static bool floorUsed = false;
    static bool anyKills = false;
    static float timer = 0;
    static bool nonWallCeilingUsed = false;
    static bool trapOnRedGreenFloors = false;

    /// <summary>
    /// Resets the per-night flags and the per-night counters 0, 12, 20 and 21. The other progress
    /// counters carry over between nights, so "at some point" challenges keep accumulating.
    /// </summary>
    public static void Initialize()
    {
        floorsWithTraps = new List<int>(3);
        lowestFloorHasTraps = false;
        princessPickedUp = false;
        trapOnRedFloor = false;
        spikesOrCrossbowUsed = false;
        nonMinionUsed = false;
        nonManualUsed = false;
        floorUsed = false;
        twoOrMorePerFloor = false;

        challengeProg[0] = 0;
        challengeProg[12] = 0;
        challengeProg[20] = 0;
        challengeProg[21] = 0;
        anyKills = false;
        timer = 0;
        nonWallCeilingUsed = false;
        trapOnRedGreenFloors = false;
    }

    /// <summary>
    /// Linear check over the three active slots.
    /// </summary>
    static bool IsActive(int c) 
    {
        bool isActive = false;
        for (int i = 0; i < 3; i++)
        {
            isActive = isActive || (challengeActive[i] == c);
        }
        return isActive;
    }

    static int ChallengeActiveIndex(int c)
    {
        for (int i = 0; i < 3; i++)
        {
            if (challengeActive[i] == c)
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// c is a challengeProg index of countChallenges or more, and c - countChallenges picks the
    /// achievement. Each achievement fires only once, because the unlocked flag is checked first.
    /// The popup and sound are skipped when no Challenge instance is enabled, but the unlock and
    /// the save still happen.
    /// </summary>
    public static void CheckAchievementComplete(int c)
    {
        int achievementIndex = c - countChallenges;
        if (!achievementUnlocked[achievementIndex] && challengeProg[c] >= progNeed[c])
        {
            if (challenge) {
                challenge.Show(c);//shows ACHIEVEMENT unlocked
            Audio.Play(Audio.audioIns.achievement);
            }

            achievementUnlocked[achievementIndex] = true;

            Persistent.Save();
            ReportAchievements();
        }
    }

    /// <summary>
    /// Unlike CheckAchievementComplete, this calls Show without checking the instance. A Challenge
    /// object must have been enabled before any challenge can complete. A completed challenge stays
    /// in its slot until ObtainNewChallenge replaces it.
    /// </summary>
    public static void CheckComplete(bool forced = false) 
    {
        for (int i = 0; i < 3; i++)
        {
            int a = challengeActive[i];

            if (!challengeComplete[a] && (challengeProg[a] >= progNeed[a]))
            {
                challenge.Show(a);//shows challenge complete 

                Audio.Play(Audio.audioIns.challenge);

                challengeComplete[a] = true;
                challengeCompleteEver[a] = true;
            }
        }
    }

    /// <summary>
    /// Replaces the active slot that holds cOld with the lowest-numbered challenge that is neither
    /// active nor complete, and resets that challenge's progress to 0. cOld must be one of the
    /// three active challenges. Otherwise replacedIndex is -1 and the assignment throws.
    /// </summary>
    public static int ObtainNewChallenge(int cOld)
    {
        print("OBTAIN NEW CHAL");
        int replacedIndex = ChallengeActiveIndex(cOld);
        challengeCompleteEver[cOld] = true;
        print("replacing " + cOld + ", at " + replacedIndex);

        for (int i = 0; i < countChallenges; i++)
        {
            if (!IsActive(i) && !challengeComplete[i])
            {
                challengeProg[i] = 0;
                challengeActive[replacedIndex] = i;

                Persistent.Save();

                return i;
            }
        }

        //challenge could not be replaced if reaches below (no incomplete randomized quests)
        for (int i = 0; i < countChallenges; i++)
        {
            if (!IsActive(i))
            {
                challengeComplete[i] = false;
            }
        }

        return ObtainNewChallenge(cOld);//recursion if previous loop failed
    }

    public static int countChallengeCompleteEver
    {
       get {
            int count = 0;
            foreach(bool a in challengeCompleteEver) 
            {
                if (a) 
                {
                    count++;
                }
            }
            return count;
       }
    }

    /// <summary>
    /// A kill updates active challenge progress, and also sets the single-kill achievements and the
    /// running 500-kill count at index 40 whether or not any challenge is active.
    /// </summary>
    public static void ReportKill(Character character)
    {
        bool dirty = false;

        foreach(int a in challengeActive)
        {
            switch (a)
            {
                case 1: //kill an adventurer who is using the upstairs
                    if (character.state == Character.State.climb)
                    {
                        challengeProg[a]++;
                        dirty = true;
                    }
                    break;

                case 2: //kill 50 knights
                    challengeProg[a]++;
                    dirty = true;
                    break;

                case 11://kill 15 ninjas at some point
                    if (character.type == Character.Type.Ninja)
                    {
                        challengeProg[a]++;
                        dirty = true;
                    }
                    break;

                case 14://kill 5 sexy knights at some point
                    if (character.type == Character.Type.SexyKnight || character.type == Character.Type.SexyKnightGold)
                    {
                        challengeProg[a]++;
                        dirty = true;
                    }
                    break;

                // Only marks that a kill happened. ReportFixedUpdate grants the challenge if no
                // kill occurs before the three-minute mark.
                case 22://survive 3 minutes without killing anyone
                    anyKills = true;
                    break;
            }
        }


        // Only one of these type achievements can fire per kill, because the branches are
        // exclusive. SexyKnightGold does not count toward achievement 34.
        if (character.type == Character.Type.AdventureMan)
        {
            challengeProg[32] = 1;//achievement_adventurer
            CheckAchievementComplete(32);
        }
        else if (character.type == Character.Type.SexyKnight)
        {
            challengeProg[34] = 1;//achievement_sexyknight
            CheckAchievementComplete(34);
        }
        else if (character.type == Character.Type.Ranbow)
        {
            challengeProg[36] = 1;// achievement_D_commander
            CheckAchievementComplete(36);
        }
        else if (character.type == Character.Type.Superhero)
        {
            challengeProg[37] = 1; //achievement_D_superhero
            CheckAchievementComplete(37);
        }
        else if (character.type == Character.Type.Lifeguard)
        {
            challengeProg[51] = 1;
            CheckAchievementComplete(51);
        }
        else if (character.type == Character.Type.Marine)
        {
            challengeProg[53] = 1;
            CheckAchievementComplete(53);
        }
      
        challengeProg[40]++;
        CheckAchievementComplete(40);

        if (dirty)
        {
            CheckComplete();
        }
    }

    public static void ReportTrapPlace(Construct construct)
    {
        bool dirty = false;

        foreach(int a in challengeActive)
        {
            switch (a)
            {
                case 0: //build trap on three different floors
                    int y = construct.GetOrigin().y;
                    if (!(floorsWithTraps.Contains(y)))
                    {
                        Debug.Log("floorsWithTraps contents: " + floorsWithTraps.Count + "/" + floorsWithTraps.Capacity);

                        // The list capacity of 3 is the target. Only two floors are ever stored. A
                        // new third floor sets progress to 1 without being added, so the count
                        // stays below the capacity. Initialize must keep recreating the list with
                        // capacity 3, or this threshold changes.
                        if (floorsWithTraps.Count == (floorsWithTraps.Capacity - 1))
                        {
                            //complete
                            challengeProg[a] = 1;
                            dirty = true;
                        }
                        else
                        {
                            //add to list
                            floorsWithTraps.Add(y);
                        }
                        Debug.Log("floorsWithTraps now contents: " + floorsWithTraps.Count + "/" + floorsWithTraps.Capacity);
                    }

                    break;
                
                case 3: //don't build a trap or use a minion on the lowest floor
                    int y2 = construct.GetOrigin().y;
                    lowestFloorHasTraps = lowestFloorHasTraps || (y2 == Castle.DownAdjust(Game.down, 0));
                    break;

                case 8: //don't build a trap or use a minion on red floors
                    int y3 = construct.GetOrigin().y;
                    if ((FindObjectOfType(typeof(Castle)) as Castle).colors[y3] == Colors.red)
                    {
                        trapOnRedFloor = true;
                    }
                    break;

                case 9: //don't use spikes or crossbows
                    if ((construct.gameObject.name.Contains("Spike")) || (construct.gameObject.name.Contains("Crossbow")))
                    {
                        spikesOrCrossbowUsed = true;
                    }
                    break;

                case 10: //only one trap or minion at a time per floor
                    CheckTwoOrMorePerFloor(construct.GetOrigin().y, construct);
                    break;

                case 13: //don't use any trap except minions and bombs
                    nonMinionUsed = true;
                    break;

                case 17: //don't use any automatic traps (means only these traps)
                    // Takes the prefab name from before the first "(Clone)(Clone)". A construct
                    // whose name lacks that suffix gives IndexOf -1, and Substring then throws.
                    // Any trap not in the list below counts as automatic.
                    string pname = construct.name.Substring(0, construct.name.IndexOf("(Clone)(Clone)"));
                    if (pname != "Stomper" && pname != "DaBoot" && pname != "Laser" && pname != "SlotMachine" && pname != "PirateCannon" && pname != "Boulder")
                    {
                        nonManualUsed = true;
                    }
                    break;

                case 19: //don't use any floor traps
                    if (construct.verticalPlacement == 0) //floor
                    {
                        floorUsed = true;
                    }
                    break;

                case 24: //only use wall decorations or ceiling decorations
                    if (construct.verticalPlacement == 0)// floor
                    {
                        nonWallCeilingUsed = true;
                    }
                    break;

                case 28: //don't build on red or green tiles (Multi Crown Mode or Endless)"
                    int y4 = construct.GetOrigin().y;
                    Castle c = FindObjectOfType(typeof(Castle)) as Castle; 
                    if (c.colors[y4] == Colors.red || c.colors[y4] == Colors.green)
                    {
                        trapOnRedGreenFloors = true;
                    }
                    break;



            }
        }
        if (dirty)
        {
            CheckComplete();
        }
    }

    public static void ReportPrincessPickedUp()
    {
        princessPickedUp = true;
    }

    /// <summary>
    /// Progress counts even while challenge 5 is inactive. Completion is checked only while it is
    /// active.
    /// </summary>
    public static void ReportChill()
    {
        challengeProg[5]++;

        foreach(int a in challengeActive)
        {
            if (a == 5)
            {
                CheckComplete();
                break;
            }
        }
    }

    public static void ReportLittleMinionAttack()
    {
        challengeProg[6]++;
        CheckComplete();
    }

    public static void ReportStomperAttack()
    {
        challengeProg[7]++;
        CheckComplete();
    }

    /// <summary>
    /// Sets twoOrMorePerFloor if floor y already holds another construct on layer 13 in any of the
    /// three vertical placements, or any minion. The construct just placed is passed in so that it
    /// does not count against itself. Minion placement passes null, so every construct on the floor
    /// counts.
    /// </summary>
    static void CheckTwoOrMorePerFloor(int y, Construct construct = null)
    {
        int x1 = Castle.GetFloorStart(y);
        int x2 = Castle.GetFloorEnd(y);
        for (int t = 0; t < 3; t++)
        {
            VerticalPlacement vertP = (VerticalPlacement)t;
            for (int x = x1; x <= x2; x++)
            {
                Construct trap = Castle.GetConstruct(new Coords(x, y), vertP);
                if (trap && trap != construct && trap.gameObject.layer == Layers.trap)
                {
                    twoOrMorePerFloor = true;
                    break;
                }
            }
        }

        for (int x = x1; x <= x2; x++)
        {
            if (!CharMap.IsEmptyMinions(new Coords(x, y)))
            {
                twoOrMorePerFloor = true;
                break;
            }
        }
    }

    /// <summary>
    /// Progress is the number of generators running right now, so a generator stopping lowers it.
    /// Completion is checked only on increase, when the count can first reach 6.
    /// </summary>
    public static void ReportGenerator(bool end)
    {
        if (end) {
            challengeProg[12]--;
        }
        else {
            challengeProg[12]++;
            CheckComplete();
        }
    }

    public static void ReportTrapDoor()
    {
        challengeProg[15]++;
    }

    public static void ReportScreams(int screams)
    {
        challengeProg[16] = screams;
        CheckComplete();
    }

    /// <summary>
    /// Minions count both as non-manual and as non-wall/ceiling, so placing any minion fails
    /// challenges 17 and 24.
    /// </summary>
    public static void ReportMinionPlace()
    {
        foreach(int a in challengeActive)
        {
            switch (a)
            {
                case 3: //don't build a trap or use a minion on the lowest floor
                    int y2 = Minion.minionPlacedAt.y;
                    lowestFloorHasTraps = lowestFloorHasTraps || (y2 == Castle.DownAdjust(Game.down, 0));
                    break;

                case 8: //don't build a trap or use a minion on red floors
                    int y3 = Minion.minionPlacedAt.y;
                    if ((FindObjectOfType(typeof(Castle)) as Castle).colors[y3] == Colors.red)
                    {
                        trapOnRedFloor = true;
                    }
                    break;

                case 10: //only one trap or minion at a time per floor
                    CheckTwoOrMorePerFloor(Minion.minionPlacedAt.y);
                    break;

                case 28: //don't build on red or green tiles (Multi Crown Mode or Endless)"
                    int y4 = Minion.minionPlacedAt.y;
                    Castle c = FindObjectOfType(typeof(Castle)) as Castle; 
                    if (c.colors[y4] == Colors.red || c.colors[y4] == Colors.green)
                    {
                        trapOnRedGreenFloors = true;
                    }
                    break;
            }
        }

        nonManualUsed = true;

        nonWallCeilingUsed = true;
    }

    public static void ReportFire()
    {
        challengeProg[18]++;
        CheckComplete();
    }

    /// <summary>
    /// Counts knights currently on the treadmill. The count is floored at 0, so an end report
    /// without a matching start cannot make it negative.
    /// </summary>
    public static void ReportTreadmill(bool end)
    {
        if (end) {
            challengeProg[20]--;
            if (challengeProg[20] < 0) {
                challengeProg[20] = 0;
            }
        }
        else {
            challengeProg[20]++;
            CheckComplete();
        }
    }

    public static void ReportBoot()
    {
        challengeProg[21]++;
        CheckComplete();
    }

    /// <summary>
    /// Fires once per night, at the frame where the timer first crosses 180 seconds. Initialize
    /// resets the timer, and ReportKill sets anyKills.
    /// </summary>
    public static void ReportFixedUpdate()
    {
        float oldTimer = timer;
        timer += Time.deltaTime;
        float needTime = 3 * 60.0f/*3 mins*/;

        if ((oldTimer < needTime) && (timer >= needTime) && !anyKills)
        { 
            //success
            challengeProg[22] = 1;
            CheckComplete();
        }
    }

    public static void ReportLaser()
    {
        challengeProg[25]++;
    }

    public static void ReportZapper()
    {
        challengeProg[26]++;
    }

    public static void ReportBoulder() 
    {
        challengeProg[52]++;
        CheckAchievementComplete(52);
    }


    /// <summary>
    /// Judges the "don't do X" challenges from the flags gathered since Initialize. The counting
    /// challenges listed first do nothing here, because they are checked as their events arrive.
    /// </summary>
    public static void ReportNightEnd()
    {
        bool dirty = false;

        foreach(int a in challengeActive)
        {
            switch (a)
            {
                case 5: //"freeze 10 knights in the air conditioner"; //is queried for instantly
                    break;

                case 6://"feed 50 knights to the dragon baby minion";
                    break;

                case 7: //"smash 10 knights with the Big Stomper working at full capacity";
                    break;

                case 11://kill 15 ninjas at some point
                    break;

                case 12://operate 6 RGB generators at the same time"
                    break;

                case 3://"don't build a trap or use a minion on the bottom floor"
                    if (!lowestFloorHasTraps)
                    {
                        challengeProg[a] = 1;
                        dirty = true;
                    }
                    break;

                case 4://dont let the princess be captured
                    if (!princessPickedUp) {
                        challengeProg[a] = 1;
                        dirty = true;
                    }
                    break;

                case 8://"don't build a trap or use a minion on red floors";
                    if (!trapOnRedFloor) {
                        challengeProg[a] = 1;
                        dirty = true;
                    }
                    break;

                case 9://"don't use spikes or crossbows";
                    if (!spikesOrCrossbowUsed) {
                        challengeProg[a] = 1;
                        dirty = true;
                    }
                    break;

                case 10://"only one trap or minion at a time per floor";
                    if (!twoOrMorePerFloor) {
                        challengeProg[a] = 1;
                        dirty = true;
                    }
                    break;

                case 13://"don't use any special weapons except minions and bombs";
                    if (!nonMinionUsed) {
                        challengeProg[a] = 1;
                        dirty = true;
                    }
                    break;

                case 17://"don't use any automatic traps (means only these traps)";
                    if (!nonManualUsed) {
                        challengeProg[a] = 1;
                        dirty = true;
                    }
                    break;

                case 19://"don't use any floor traps";
                    if (!floorUsed) {
                        challengeProg[a] = 1;
                        dirty = true;
                    }
                    break;

                // Succeeds if either princess ends the night on the lowest floor.
                case 23://"keep the princess on the lowest floor";
                    int downOne = Castle.DownAdjust(Game.down, 0);
                    if ((Castle.GetCoords(Game.game.princess.transform.position).y == downOne) || (Castle.GetCoords(Game.game.princess2.transform.position).y == downOne)) 
                    {
                        challengeProg[a] = 1;
                        dirty = true;
                    }
                    break;

                case 24: //only use wall decorations or ceiling decorations
                    if (!nonWallCeilingUsed) {
                        challengeProg[a] = 1;
                        dirty = true;
                    }
                    break;

                case 27: //don't let the princess be captured (Multi Crown Mode or Endless)"
                    if (SceneMeta.IsExpert(Game.stage) || Game.endless)
                    {
                        if (!Princess.grabbedThisNight) {
                            challengeProg[a] = 1;
                            dirty = true;
                        }
                    }
                    break;

                case 28: //don't build on red or green tiles (Multi Crown Mode or Endless)"
                    if (!trapOnRedGreenFloors) {
                        challengeProg[a] = 1;
                        dirty = true;
                    }
                    break;

                case 29: //use four unique torture devices (Multi Crown Mode or Endless)
                    if (SceneMeta.IsExpert(Game.stage) || Game.endless)
                    {
                        // Requires exactly four devices on the shelf, not at least four.
                        if ((FindObjectOfType(typeof(TrapShelf)) as TrapShelf).Count == 4) {
                            challengeProg[a] = 1;
                            dirty = true;
                        }
                    }
                    break;
            }
        }

        // Crowning a level requires a non-endless night in which the princess was never grabbed.
        if (!Game.endless && !Princess.grabbedThisNight)
        {
            ReportCrowned();
        }

        if (Game.endless)
        {
            ReportEndlessNight();
        }

        if (SceneMeta.IsExpert(Game.stage) && Jive.trapShelf.random)
        {
            challengeProg[54] = 1; //achievement_D_trapping
            CheckAchievementComplete(54);
        }

        if (SceneMeta.GetChapter(Game.stage) == 3 && SceneMeta.IsExpert(Game.stage) && !PowerupButton.usedThisNight && !Princess.grabbedThisNight)
        {
            challengeProg[55] = 1;
            CheckAchievementComplete(55);
        }

        if (dirty)
        {
            CheckComplete();
        }
    }
 

    /// <summary>
    /// Adding any floor grants achievement 0. In endless mode, reaching 50 floors also grants
    /// achievement 19.
    /// </summary>
    public static void ReportFloorAdd()
    {
        challengeProg[countChallenges] = 1;
        CheckAchievementComplete(countChallenges);//achievement_D_floor
        if (Game.endless && Score.now.floors >= 50)
        {
            challengeProg[49] = 1;
            CheckAchievementComplete(49);
        }
    }

    public static void ReportTrapShelfAdd()
    {
        challengeProg[31] = 1;
        CheckAchievementComplete(31);
    }

    public static void ReportRecapture()
    {
        challengeProg[33] = 1;//achievement_recapture
        CheckAchievementComplete(33);
    }

    /// <summary>
    /// Each unlocked chapter maps to its own achievement index. Chapter 4 maps to 42 (unlock
    /// endless mode) and chapter 3 to 50 (unlock the overtime stage).
    /// </summary>
    public static void ReportChapterUnlocked()
    {
        if (!SceneMeta.ChapterLocked(1)){
            challengeProg[35] = 1;
            CheckAchievementComplete(35);
        }
        if (!SceneMeta.ChapterLocked(2)){
            challengeProg[38] = 1;
            CheckAchievementComplete(38);
        }
        if (!SceneMeta.ChapterLocked(4)){
            challengeProg[42] = 1;
            CheckAchievementComplete(42);
        }
        if (!SceneMeta.ChapterLocked(3)){
            challengeProg[50] = 1;
            CheckAchievementComplete(50);

        }

    }

    /// <summary>
    /// Counts the fully upgraded trap types among ids 0-26. The thresholds 1 and 10 use at least,
    /// while the last check needs the count to equal exactly 26.
    /// </summary>
    public static void ReportTrapUpgrade()
    {
        int fullyUpgradedTraps = 0;
        for (int i = 0; i < 27; i++)
        {
            if (TrapMeta.IsFullyUpgraded((TrapType)i))
            {
                fullyUpgradedTraps++;
            }
        }

        if (fullyUpgradedTraps >= 1)
        {
            challengeProg[39] = 1;
            CheckAchievementComplete(39); //achievement_D_upgradeone
        }

        if (fullyUpgradedTraps >= 10)
        {
            challengeProg[43] = 1;
            CheckAchievementComplete(43);// achievement_D_upgradeten
        }

        if (fullyUpgradedTraps == 26)
        {
            challengeProg[45] = 1;
            CheckAchievementComplete(45); //achievement_D_upgradetheholeaca
        }
    }

    /// <summary>
    /// Counts the purchased trap types among ids 0-26. Achievement 44 fires only when that count
    /// equals 26.
    /// </summary>
    public static void ReportTrapUnlock()
    {
        int unlocked = 0;
        for (int i = 0; i < 27; i++)
        {
            if (TrapMeta.IsPurchased((TrapType)i))
            {
                unlocked++;
            }
        }
        if (unlocked == 26)
        {
            challengeProg[44] = 1;
            CheckAchievementComplete(44);
        }

    }

    /// <summary>
    /// Achievement 48 fires only when the crowned count equals exactly 60.
    /// </summary>
    public static void ReportCrowned()
    {
        if (SceneMeta.IsExpert(Game.stage)) 
        {
            challengeProg[41] = 1;
            CheckAchievementComplete(41);
        }

        if (SceneMeta.countCrowned == 60)
        {
            challengeProg[48] = 1;
            CheckAchievementComplete(48);
        }
    }

    /// <summary>
    /// Both achievements need night 4 or later. Only 46 also requires that the princess was not
    /// grabbed this night.
    /// </summary>
    public static void ReportEndlessNight()
    {
        if (Game.night >= 4 && !Princess.grabbedThisNight)
        { 
            challengeProg[46] = 1;
            CheckAchievementComplete(46);
        }

        if (Game.night >= 4)
        {
            challengeProg[47] = 1;
            CheckAchievementComplete(47);
        }
    }

    /// <summary>
    /// Loads the fields in the exact order Write stores them, so the two methods must change
    /// together. rf shortens only the first two blocks, which lets a save with rf fewer
    /// achievements load. With rf = 1, for example, it reads 25 booleans and then 55 ints. The
    /// trailing entries it skips keep whatever values they held before.
    /// </summary>
    public static void Read(System.IO.BinaryReader r, int rf = 0)
    {
        int l = achievementUnlocked.Length - rf;
        for (int i = 0; i < l; i++)
        {
            achievementUnlocked[i] = r.ReadBoolean();
        }

        l = challengeProg.Length- rf;
        for (int i = 0; i < l; i++)
        {
            challengeProg[i] = r.ReadInt32();
        }

        l = challengeCompleteEver.Length;
        for (int i = 0; i < l; i++)
        {
            challengeCompleteEver[i] = r.ReadBoolean();
        }

        l = challengeComplete.Length;
        for (int i = 0; i < l; i++)
        {
            challengeComplete[i] = r.ReadBoolean();
        }

        l = challengeActive.Length;
        for (int i = 0; i < l; i++)
        {
            challengeActive[i] = r.ReadInt32();
        }
    }

    /// <summary>
    /// Writes 26 booleans, 56 ints, 30 booleans, 30 booleans and then 3 ints. Read expects exactly
    /// this layout.
    /// </summary>
    public static void Write(System.IO.BinaryWriter w)
    {
        foreach(bool  a in achievementUnlocked)
        {
            w.Write(a);
        }

        foreach(int a in challengeProg)
        {
            w.Write(a);
        }

        foreach (bool a in challengeCompleteEver)
        {
            w.Write(a);
        }

        foreach (bool a in challengeComplete)
        {
            w.Write(a);
        }

        foreach (int a in challengeActive)
        {
            w.Write(a);
        }
    }

    /// <summary>
    /// Clears all progress and restores the starting active set 0, 1, 2 from a separate array.
    /// Copying values keeps challengeActive the same array object.
    /// </summary>
    public static void ResetData()
    {
        for (int i = 0; i < achievementUnlocked.Length; i++)
        {
            achievementUnlocked[i] = false;
        }

        for (int i = 0; i < challengeProg.Length; i++)
        {
            challengeProg[i] = 0;
        }

        for (int i = 0; i < challengeCompleteEver.Length; i++)
        {
            challengeCompleteEver[i] = false;
        }

        for (int i = 0; i < challengeComplete.Length; i++)
        {
            challengeComplete[i] = false;
        }

        for (int i = 0; i < challengeActive.Length; i++)
        {
            challengeActive[i] = challengeActiveInitial[i];
        }
    }

    void OnEnable()
    {
        challenge = this;
    }

    /// <summary>
    /// Fills the popup from challengeView[c]. Indices of countChallenges or more are achievements
    /// and get the gold badge and their own name as header. Lower indices get the silver badge and
    /// a fixed header.
    /// </summary>
    void Show(int c)
    {
        ChalView cView = challengeView[c];
        description.text = cView.description;
        icon.spriteName = cView.icon;

        //if its an achievement
        if (c >= countChallenges)
        {
            badge.spriteName =goldName;
            header.text = achievementName[c - countChallenges];
        }
        else
        {
            badge.spriteName = silverName;
            header.text = "成就达成！";
        }

        animation.Play("show");
    }

    //cheat
    public static void ForceComplete(int c) {
        // Sets progress to the target. Only an active challenge will actually complete, because
        // CheckComplete scans the active slots only.
        challengeProg[c] = progNeed[c];
        CheckComplete(true);
    }

    public static void ReportAchievements() {
        try {
            for (int i = 0; i < countAchievements; i++) {
                if (achievementUnlocked[i]) {
                    
                }
            }
        }
        catch(System.Exception e) {
            Debug.Log("Exception on ReportAchievements(): " + e);
        }
    }

    public struct ChalView
    {
        public string description;
        public string icon;

        /// <summary>
        /// The icon comes first and the description second. This is the reverse of the field order.
        /// </summary>
        public ChalView(string _icon, string _description)
        {
            description = _description;
            icon = _icon;
        }
    }
}
