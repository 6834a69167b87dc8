using UnityEngine;

/// <summary>
/// Resource manager. Listens for resource change events and issues them whenever needed.
/// </summary>
public class ResourceManager : Singleton<ResourceManager>{

    public static int[] Free = new int[5];

    private ResourceManager()
    {
    }

    /// <summary>
    /// Resources that are set per level instead of game-wide.
    /// Currently used for creature resources, such as waterguys and gas diggers.
    /// </summary>
    private Resource[] Res;

    /// <summary>
    /// Implements the special resources neccessary for providing a challenge.
    /// Please note that points and time-modifiers are also
    /// modelled as special resources.
    /// </summary>
    private int[] SpecRes;

    /// <summary>
    /// Stores all creatures with a human creature resource in the system.
    /// </summary>
    private System.Collections.Generic.List<CreatureBase>[] m_HumanResourceBase;

    public System.Collections.Generic.List<CreatureBase>[] GetCreatureList () { return m_HumanResourceBase; }

    /// <summary>
    /// Used to compare the distance between creatures and targets, when
    /// the best creatures are selected from all available creatures.
    /// </summary>
    private sortCreaturesByDistanceToTarget m_HumanResourceComparer;

    private SaveData m_ProfileData;

    #region Initialization

    /// <summary>
    /// Must run once per level before any other member is used. Res holds one slot per ResourceType
    /// (5) and SpecRes one per SpecialResourceType (6). Every caller indexes these arrays directly,
    /// so arrays passed in must be at least that long.
    /// </summary>
    public void Initialize()
    {
        // assing all available resources of this level. Unset indices are set to null
        // is should be called once at the beginning of the level.
        Res = new Resource[] { null, null, null, null, null }; // resource set null
        SpecRes = new int[] { 0, 0, 0, 0, 0, 0 }; // special resources set to 0
        // Ten slots indexed by HumanResourceType. A slot stays null until the first creature of
        // that type is added, which is why most readers check for null first.
        m_HumanResourceBase = new System.Collections.Generic.List<CreatureBase>[10];
        m_HumanResourceComparer = new sortCreaturesByDistanceToTarget();
        // Cached once here, so a profile swapped in later in the level is not seen by
        // AddResources.
        m_ProfileData = Singleton<SaveManager>.Instance.ProfileData;
    }

    public void InitializeResource(ResourceType type, ResFrame resFrame)
    {
        // let the level manager set its resources
        LevelManager.LevelData level = Singleton<LevelManager>.Instance.CurrentLevel;
        // The slot for this type stays null. Later calls then treat the resource as unused, and
        // GetResource reads it as 0.
        if (level == null)
        {
            // abort if no level exists (this can only be true in the intro)
            return;
        }

        Resource tmp = new Resource(resFrame);

        // A type outside these cases keeps count 0 and the default problem type. The Count setter
        // is never run for it, so its label is not updated.
        switch (type)
        {
            case ResourceType.Tool:
                tmp.Count = level.ToolMana;
                tmp.ProblemType = IngameSubtitles.SubtitleType.NoTool;
                break;
            case ResourceType.Seed:
                tmp.Count = level.SeedMana;
                tmp.ProblemType = IngameSubtitles.SubtitleType.NoSeed;
                break;
            case ResourceType.Wood:
                tmp.Count = level.WoodMana;
                tmp.ProblemType = IngameSubtitles.SubtitleType.NoWood;
                break;
            case ResourceType.Rock:
                tmp.Count = level.RockMana;
                tmp.ProblemType = IngameSubtitles.SubtitleType.NoRock;
                break;
            case ResourceType.Cash:
                tmp.Count = level.CashMana;
                tmp.ProblemType = IngameSubtitles.SubtitleType.NoCash;
                break;
        }

        // Replaces any Resource already in this slot.
        Res[(int)type] = tmp;
    }

    #endregion

    #region Save & Load
    public override string UniqueID { get { return "resourceManager"; }}

    /// <summary>
    /// Save current resources.
    /// </summary>
    /// <param name="ctx">The StateContext to use</param>
    public override void Save(StateContext ctx)
    {
        //save the local resources to the context
        for (int i = 0; i < Res.Length; i++)
        {
            // Unused slots write no key, so Load must see the same set of initialized slots it
            // skips here.
            if (Res[i] == null)
            {
                continue;
            }
            // The key is the enum name, such as "Wood", so renaming an enum member breaks older
            // saves.
            ctx[System.Enum.GetName(typeof(ResourceType), (ResourceType)i)] = Res[i].Count;
        }

        // also save the creature resource costs (needed by the creature stock)
        int[] costs = new int[5] { 0, 0, 0, 0, 0 };
        int[] specialCosts = new int[6] { 0, 0, 0, 0, 0, 0 };
        Worker[] GameWorkers = FindObjectsOfType<Worker>();
        foreach (Worker creature in GameWorkers)
        {
            var creatureCosts = creature.CarriedObjectCosts;
            var creatureSpecialCosts = creature.CarriedObjectSpecialCosts;
            // Each worker's arrays must be at least 5 and 6 long, because the loops index by the
            // totals' length.
            if (creatureCosts != null)
            {
                for (int i = 0; i < costs.Length; i++)
                {
                    costs[i] += creatureCosts[i];
                }
            }
            if (creatureSpecialCosts != null)
            {
                for (int i = 0; i < specialCosts.Length; i++)
                {
                    specialCosts[i] += creatureSpecialCosts[i];
                }
            }
        }
        ctx["costs"] = costs;
        ctx["specialCosts"] = specialCosts;
    }

    /// <summary>
    /// Load the saved resources.
    /// </summary>
    /// <param name="ctx">The StateContext to use</param>
    public override void Load(StateContext ctx)
    {
        // load the local resources from the context
        for (int i = 0; i < Res.Length; i++)
        {
            if (Res[i] == null)
            {
                continue;
            }
            // Counts are set directly first. The carried costs below are then added on top.
            Res[i].Count = System.Convert.ToInt32(ctx[System.Enum.GetName(typeof(ResourceType), (ResourceType)i)]);
        }

        // load creature resource costs (creature stock, wood & rock)
        Singleton<ResourceManager>.Instance.AddResources((int[])ctx["costs"]);
        // A positive special Cash entry also goes to the Cash slot of Res through AddResources.
        Singleton<ResourceManager>.Instance.AddSpecialResources((int[])ctx["specialCosts"]);

        // Notify all gui elements of our upcoming doom!
        OnResourceChanged();
    }
    #endregion

    /// <summary>
    /// Sends an event to announce the resource changed.
    /// </summary>
    public void OnResourceChanged()
    {
        Singleton<EventManager>.Instance.Trigger(GameEvent.ResourceChanged);
    }

    #region Human Resource Stuff

    /// <summary>
    /// Adds an instance of a creature to the human resources.
    /// </summary>
    /// <param name="type"></param>
    /// <param name="creature"></param>
    public void AddHumanResource(HumanResourceType type, CreatureBase creature)
    {
        int iType = (int)type;
        if (m_HumanResourceBase[iType] == null)
        {
            // add new list of CreatureBase objects if not done yet
            m_HumanResourceBase[iType] = new System.Collections.Generic.List<CreatureBase>();
        }
        m_HumanResourceBase[iType].Add(creature);
        // 1-based position at insertion time, e.g. the third waterguy gets 3. Remove does not
        // renumber the others.
        creature.CreatureId = m_HumanResourceBase[iType].Count;
    }

    /// <summary>
    /// Checks if a certain amount of a certain human resource(creature) is available.
    /// </summary>
    /// <param name="type">HumanResourceType specifying what we should check.</param>
    /// <param name="amount">The amount of that ressource to check.</param>
    /// <returns>Returns if the amount is available.</returns>
    public bool CheckHumanResource(HumanResourceType type, int amount)
    {
        if (m_HumanResourceBase[(int)type] == null)
        {
            return false;
        }
        // With no list yet, this is false even for an amount of 0.
        return (m_HumanResourceBase[(int)type].Count >= amount);
    }

    /// <summary>
    /// Subtracts a creature from the existing creatures.
    /// </summary>
    /// <param name="creature">The creature to subtract.</param>
    public void SubtractHumanResources(CreatureBase creature)
    {
        HumanResourceType type = creature.CreatureType;
        // are there any creatures left?
        if (m_HumanResourceBase[(int)type] == null)
        {
            return;
        }

        // remove the creature calling this method.
        m_HumanResourceBase[(int)type].Remove(creature);
    }

    #endregion

    #region Resource checking

    /// <summary>
    /// Checks all copied resources for the costs we have to pay.
    /// In-game resource display is blinking red, if we can't afford something.
    /// </summary>
    /// <param name="costs">Array with resource costs per resource id.</param>
    public bool CheckResources(int[] costs, bool blink = true)
    {
        bool result = true;

        // Costs are negative for spending. Every slot is checked rather than stopping at the first
        // shortfall, so every unaffordable resource blinks together.
        for (int i = 0; i < Res.Length; i++)
        {
            if (Res[i] == null)
            {
                // this resource is not used
                continue;
            }
            // Every used slot stops blinking before its cost is looked at, so a frame that blinked
            // on an earlier check is reset even if it is now affordable.
            if (blink)
            {
                // stop blinking first, if we want to be notified of the resources when resources are subtracted.
                Res[i].StopBlink();
            }
            
            if (costs[i] > 0)
            {
                // no resource is subtracted, that has a positive amount (since we're subtracting.)
                continue;
            }

            // Example: costs[i] = -3 with a Count of 2 gives 3 > 2, so this resource fails.
            if (-costs[i] > Res[i].Count)
            {
                // there's not enough from this resource.
                if (blink)
                {
                    // let the player know that we don't have enough of the resource, if the flag is set, to allow that.
                    Res[i].Blink();
                }
                result = false;
            }
        }

        return result;
    }

    /// <summary>
    /// Gets the subtitle type of the first resource that can't be afforded.
    /// </summary>
    /// <param name="costs">Array with resource costs per resource id.</param>
    /// <returns>The subtitle type for the missing resource.</returns>
    public IngameSubtitles.SubtitleType GetMissingResourceSubtitleType(int[] costs)
    {
        // Returns the first shortfall in index order. If several resources are short, only the
        // lowest index is reported.
        for (int i = 0; i < Res.Length; i++)
        {
            if (Res[i] == null)
            {
                // no resource in this slot used
                continue;
            }
            if (costs[i] > 0)
            {
                // no resource is checked, that has a positive amount (since we're subtracting.)
                continue;
            }
            if (-costs[i] > Res[i].Count)
            {
                // we have found a resource that we can't afford.
                return Res[i].ProblemType;
            }
        }
        return IngameSubtitles.SubtitleType.None;
    }

    #endregion

    #region Oh Oh I'm gets the Human Resources

    /// <summary>
    /// Gets the human resource count.
    /// </summary>
    /// <returns>The human resource count.</returns>
    /// <param name="type">The human resource to count.</param>
    public int GetHumanResourceCount(HumanResourceType type)
    {
        if (m_HumanResourceBase[(int)type] == null)
        {
            return 0;
        }
        return m_HumanResourceBase[(int)type].Count;
    }

    #endregion

    #region Init, Check and Subopyotrygyfgntration getters,¸¸ ..
    /// <summary>
    /// Gets the gathered amount of the given resource.
    /// </summary>
    /// <returns>The gathered amount.</returns>
    /// <param name="type">The resource to look up.</param>
    public int GetHumanGatheredResource(ResourceType type)
    {
        // The slot must have been initialized. Unlike GetResource, there is no null check here.
        return Res[(int)type].Gathered;
    } 

    public void ChangeResource(ResourceType type, int amount)
    {
        // Sets an absolute value, not a delta.
        Res[(int)type].Count = amount;
        OnResourceChanged();
    }

    /// <summary>
    /// Checks if a certain amound of a given resource is available.
    /// </summary>
    /// <param name="type">Resource to check.</param>
    /// <param name="amount">Amount to check.</param>
    /// <returns>True if the amount is available, false else.</returns>
    public bool CheckResource(ResourceType type, int amount)
    {
        int id = (int)type;
        // Unused or out-of-range resource types count as available.
        if (id < Res.Length && Res[id] != null)
        {
            return (Res[id].Count >= amount);
        }
        return true;
    }

    /// <summary>
    /// Checks whether the TNT stand holds enough TNT. True if there is no stand.
    /// </summary>
    /// <param name="amount"></param>
    /// <returns></returns>
    public bool CheckTntCount(int amount, bool IsClicked)
    {
        // A level without a TNT stand never blocks on TNT.
        if (GameWorld.Instance.Demostand == null)
            return true;
        return GameWorld.Instance.Demostand.CheckStandTNTCount(amount, IsClicked);
    }

    /// <summary>
    /// Checks whether the diver stand holds enough oxygen. True if there is no stand.
    /// </summary>
    /// <param name="amount"></param>
    /// <returns></returns>
    public bool CheckOxygenCount(int amount, bool IsClicked)
    {
        if (GameWorld.Instance.DiverStand == null)
            return true;
        return GameWorld.Instance.DiverStand.CheckStandOxygenCount(amount, IsClicked);
    }

    /// <summary>
    /// Gets the current amount of the specified resource.
    /// </summary>
    /// <param name="type">Type.</param>
    public int GetResource(ResourceType type)
    {
        // An unused slot reads as 0.
        return (Res[(int)type] != null) ? Res[(int)type].Count : 0;
    }

    /// <summary>
    /// Gets the current amount of the specified special resource.
    /// </summary>
    /// <param name="type">Type.</param>
    public int GetSpecialResource(SpecialResourceType type)
    {
        return SpecRes[(int)type];
    }

    #endregion

    #region Resource changes. Add resources
    /// <summary>
    /// Add all resources (no special resources) of the given amounts because of source.
    /// </summary>
    /// <param name="source">GameObject that caused the resource add.</param>
    /// <param name="amounts">The resources to be added, int[].</param>
    public void AddResources(int[] amounts, GameObject source = null)
    {
        // Kept to detect which trophy thresholds this call crosses.
        int lastTrophyStatus = m_ProfileData.TrophyResourceCount;

        SocialManager SocMan = Singleton<SocialManager>.Instance;
        
        for (int i = 0; i < amounts.Length; i++)
        {
            // Only gains are handled here. Negative entries and unused slots are ignored.
            if (amounts[i] <= 0 || Res[i] == null) { continue; }
            // Under the bonus, each positive entry adds one extra to Count and Gathered. The
            // trophy count below gets the plain amount: 3 wood gives Count +4 and trophy +3.
            if(BonusMenu.AddOneRes){
				Res[i].Count += amounts[i]+1;
				Res[i].Gathered += amounts[i]+1;
			}else{
				// add new resources
				Res[i].Count += amounts[i];
				Res[i].Gathered += amounts[i];
			}
			
			m_ProfileData.TrophyResourceCount += amounts[i];
			SocMan.ReportAchievement("trophyRealResources", amounts[i]);

            if (i == (int)ResourceType.Cash)
            {
                // A sound only starts if it is not already playing, so several resources in one
                // call give one sound.
                if (!Singleton<AudioManager>.Instance.IsPlayingFX("g_resource_cash_gain"))
                {
                    Singleton<AudioManager>.Instance.PlayFX("g_resource_cash_gain", source == null ? Vector3.zero : source.transform.position);
                }
            }
            else
            {
                if (!Singleton<AudioManager>.Instance.IsPlayingFX("g_resource_gain"))
                {
                    Singleton<AudioManager>.Instance.PlayFX("g_resource_gain", source == null ? Vector3.zero : source.transform.position);
                }
            }
        }

        // Without a source there is no position to spawn indicators at, so none are shown.
        if (source != null)
        {
            IngameMenu.Instance.SpawnResourceIndicators(source, amounts, null);
        }
        int amount = m_ProfileData.TrophyResourceCount;
        // Comparing old and new totals unlocks each tier once, on the call that crosses it. One
        // large gain can cross several tiers at once.
        if (lastTrophyStatus < 100 && amount >= 100)
        {
            m_ProfileData.UnlockTrophy("trophyRealResources", 1);
            SocMan.UnlockAchievement("trophyRealResources", 1);
        }
        if (lastTrophyStatus < 1000 && amount >= 1000)
        {
            m_ProfileData.UnlockTrophy("trophyRealResources", 2);
            SocMan.UnlockAchievement("trophyRealResources", 2);
        }
        if (lastTrophyStatus < 10000 && amount >= 10000)
        {
            m_ProfileData.UnlockTrophy("trophyRealResources", 3);
            SocMan.UnlockAchievement("trophyRealResources", 3);
        }
        // Cash is left out. Once the other four reach 15 together, the zero-resources trophy
        // checked in SubtractResources becomes possible.
        if (GetResource(ResourceType.Rock) + GetResource(ResourceType.Seed) + GetResource(ResourceType.Tool) + GetResource(ResourceType.Wood) >= 15 && !GameWorld.Instance.TrophyAllowZeroTrophy)
            GameWorld.Instance.TrophyAllowZeroTrophy = true;

        // The profile is written on every call, including calls made from Load.
        Singleton<SaveManager>.Instance.SaveProfile();

        OnResourceChanged();
    }

    /// <summary>
    /// Add all special resources (time, worker, game ressources) of the given amounts because of source.
    /// </summary>
    /// <param name="source">GameObject that caused the resource add.</param>
    /// <param name="amounts">The resources to be added, int[].</param>
    public void AddSpecialResources(int[] amounts, GameObject source = null)
    {
        // Only gains are applied. The length of amounts must cover every SpecialResourceType index
        // read below.
        for (int i = 0; i < amounts.Length; i++)
        {
            if (amounts[i] <= 0)
            {
                continue;
            }
            SpecRes[i] += amounts[i]; // add to special resource if positive
        }

        // Special Cash is also credited to the Cash slot of Res (index 4 here). Example: 10 gives
        // {0,0,0,0,10}. AddResources spawns its own indicator for it, which is why Cash is not
        // part of the indicator condition below.
        int amountMoney = amounts[(int)SpecialResourceType.Cash];
        if (amountMoney > 0)
        {
            int[] moneyArray = { 0, 0, 0, 0, amountMoney };
            AddResources(moneyArray, source);
        }

        // add the time if time was earned
        int amounttime = amounts[(int)SpecialResourceType.Time];
        // add time
        if (amounttime > 0)
        {
            // modify the clock
            GameWorld.Instance.ModifyTime(amounttime);

            if (!Singleton<AudioManager>.Instance.IsPlayingFX("g_resource_time_gain"))
            {
                Singleton<AudioManager>.Instance.PlayFX("g_resource_time_gain", source == null ? Vector3.zero : source.transform.position);
            }
        }

        // add score 
        int amountScore = amounts[(int)SpecialResourceType.Score];
        if (amountScore > 0)
        {
            // Only the score sent to GameWorld is doubled. SpecRes keeps the plain amount.
            if(BonusMenu.DoubleCoins)
                GameWorld.Instance.addToScore(amountScore*2);
            else
                GameWorld.Instance.addToScore(amountScore);
        }

        int amountTnt = amounts[(int)SpecialResourceType.Tnt];
        int amountOxygen = amounts[(int)SpecialResourceType.Oxygen];
        // Demostand and DiverStand are used without a null check, so only levels with these stands
        // may grant TNT or oxygen.
        if (amountTnt > 0)
        {
            GameWorld.Instance.Demostand.CollectTNT(amountTnt, false);
        }
        if (amountOxygen > 0)
        {
            GameWorld.Instance.DiverStand.CollectOxygen(amountOxygen, false);
        }

        // The indicators show the whole array, so they are spawned once, after the score is read
        // (they double the score slot in place under the double-coins bonus).
        if (amounttime > 0 || amountScore > 0 || amountTnt > 0 || amountOxygen > 0)
        {
            // Source may be null here. AddResources, by contrast, checks for null before spawning
            // indicators.
            IngameMenu.Instance.SpawnResourceIndicators(source, null, amounts);
        }

        // Notify EventManager
        OnResourceChanged();
    }

    #endregion

    #region Resource changes. Subtract resources

    /// <summary>
    /// Subtracts the given amounts for all resources, including special resources.
    /// </summary>
    /// <param name="amounts">The amounts to be subtracted from all resources, index 0 'til 4: Tool, Seed, Wood, Rock, Cash; index 5: time as special resource.</param>
    /// <param name="amountsSpecial">See parameter amounts.</param>
    /// <param name="reverse">Set to true, to increase the resource (used in undo).</param>
    /// <param name="source">GameObject that caused the resource subtraction.</param>
    public void SubtractAllResources(int[] amounts, int[] amountsSpecial, bool reverse, GameObject source = null)
    {
        // Both subtractions always run, because each result is stored before the two are combined.
        bool resUpdated = SubtractResources(amounts, reverse, source);
        bool specialUpdated = SubtractSpecialResources(amountsSpecial, reverse, source);

        // update the gui only if anything was subtracted
        if (resUpdated || specialUpdated)
        {
            if (source != null)
            {
                // Indicators get both arrays and the reverse flag, so an undo shows gains.
                IngameMenu.Instance.SpawnResourceIndicators(source, amounts, amountsSpecial, reverse, false);
            }
            OnResourceChanged();
        }
    }

    private bool SubtractResources(int[] amounts, bool reverse, GameObject source = null)
    {
        bool updated = false;
        for (int i = 0; i < amounts.Length; i++)
        {
            // Only negative entries are applied. With reverse they are negated, so amounts[Wood] =
            // -2 lowers Count by 2 normally and raises it by 2 on undo.
            if (amounts[i] >= 0 || Res[i] == null)
            {
                // we will only subtract negative values
                continue;
            }
            updated = true;
            Res[i].Count += reverse ? -amounts[i] : amounts[i];
            if (reverse)
            {
                // Cash changes play no sound in either direction.
                if (i != (int)ResourceType.Cash && !Singleton<AudioManager>.Instance.IsPlayingFX("g_resource_gain"))
                {
                    Singleton<AudioManager>.Instance.PlayFX("g_resource_gain", source == null ? Vector3.zero : source.transform.position);
                }
            }
            else if (i != (int)ResourceType.Cash && !Singleton<AudioManager>.Instance.IsPlayingFX("g_resource_spend"))
            {
                Singleton<AudioManager>.Instance.PlayFX("g_resource_spend", source == null ? Vector3.zero : source.transform.position);
            }
        }

        // Checked after every call, including undo. Unused slots read as 0 and count as empty. The
        // flag is only set by AddResources.
        if (GetResource(ResourceType.Tool) == 0
            && GetResource(ResourceType.Wood) == 0
            && GetResource(ResourceType.Seed) == 0
            && GetResource(ResourceType.Rock) == 0
            && GameWorld.Instance.TrophyAllowZeroTrophy)
        {
            Singleton<SaveManager>.Instance.ProfileData.UnlockTrophy("trophyRealChalZeroRes", 3);
            Singleton<SocialManager>.Instance.UnlockAchievement("trophyRealChalZeroRes", 3);
        }

        return updated;
    }

    private bool SubtractSpecialResources(int[] amounts, bool reverse, GameObject source = null)
    {
        // specify resources
        for (int i = 0; i < amounts.Length; i++)
        {
            if (amounts[i] >= 0)
            {
                // we will only subtract negative values
                continue;
            }
            // SpecRes changes for any negative entry. Only Time, TNT and oxygen set the return
            // value below, so a call touching only, say, Score returns false and triggers no GUI
            // update.
            SpecRes[i] += reverse ? -amounts[i] : amounts[i]; // subtract from special resource
        }

        bool updated = false;

        // subtract the time if time was spent
        int amounttime = amounts[(int)SpecialResourceType.Time];
        if (amounttime < 0)
        {
            // Time is negated here for undo. TNT and oxygen instead pass the raw negative value
            // plus the reverse flag to their stands.
            GameWorld.Instance.ModifyTime(reverse ? -amounttime : amounttime);
            updated = true;
            if (reverse)
            {
                if (!Singleton<AudioManager>.Instance.IsPlayingFX("g_resource_time_gain"))
                {
                    Singleton<AudioManager>.Instance.PlayFX("g_resource_time_gain", source == null ? Vector3.zero : source.transform.position);
                }
            }
            else if (!Singleton<AudioManager>.Instance.IsPlayingFX("g_resource_time_lose"))
            {
                Singleton<AudioManager>.Instance.PlayFX("g_resource_time_lose", source == null ? Vector3.zero : source.transform.position);
            }
        }

        int amountDemo = amounts[(int)SpecialResourceType.Tnt];
        if (amountDemo < 0)
        {
            GameWorld.Instance.Demostand.CollectTNT(amountDemo, reverse);
            updated = true;
        }
        int amountDiver = amounts[(int)SpecialResourceType.Oxygen];
        if (amountDiver < 0)
        {
            GameWorld.Instance.DiverStand.CollectOxygen(amountDiver, reverse);
            updated = true;
        }

        return updated;
    }

    #endregion

    #region Parsing and converting

    /// <summary>
    /// Converts a given resource string to a ressource type.
    /// </summary>
    /// <returns>If the resource string is parsable, the matching ressource type is returned.</returns>
    /// <returns>Else, tool is returned.</returns>
    /// <param name="resourceName">Resource name.</param>
    public ResourceType ConvertToResource(string resourceName)
    {
        // Case-insensitive. Any unknown name, and "tool" itself, both give Tool.
        switch (resourceName.ToLower())
        {
            case "seed":
                return ResourceType.Seed;
            case "wood":
                return ResourceType.Wood;
            case "rock":
                return ResourceType.Rock;
            case "cash":
                return ResourceType.Cash;
            default:
                return ResourceType.Tool;
        }
    }

    /// <summary>
    /// Convert the given string to an human resource.
    /// </summary>
    /// <param name="humanResourceName">The string to convert to a human resource.</param>
    /// <returns>The human resource the string corresponds to.</returns>
    public HumanResourceType ConvertToHumanResource(string humanResourceName)
    {
        // Unknown names give None.
        switch (humanResourceName.ToLower())
        {
            case "worker":
                return HumanResourceType.Worker;
            case "waterguy":
                return HumanResourceType.Waterguy;
            case "ghosthunter":
                return HumanResourceType.Ghosthunter;
            case "securityguard":
                return HumanResourceType.Securityguard;
            case "animalhunter":
                return HumanResourceType.Animalhunter;
            case "demoguy":
                return HumanResourceType.Demoguy;
            case "burglar":
                return HumanResourceType.Burglar;
            case "insectguy":
                return HumanResourceType.InsectGuy;
			case "diver":
				return HumanResourceType.Diver;
            default:
                return HumanResourceType.None;
        }
    }

    #endregion

    /// <summary>
    /// The list for creatureType must already exist, because the foreach below has no null check.
    /// </summary>
    public void findBestCreatures(HumanResourceType creatureType, int creatureCount, ObjectBase target, out System.Collections.Generic.List<CreatureBase> out_creatureList)
    {
    	out_creatureList = new System.Collections.Generic.List<CreatureBase>();
    	
    	int creatureiType = (int) creatureType;
    	foreach (CreatureBase creature in m_HumanResourceBase[creatureiType])
	    {
	        if (creature.Busy == false
	            && creature.Dazed == false
				&& !creature.BlockActions)
			{
				// during coin frenzy, skip creatures on unreachable fields
				if (GameWorld.Instance.CoinFrenzy && !creature.ParentField.IsReachable) {
					continue;
				}
				
				// skip waterguys without water for a water job, or stuck at home
        		if (creatureType == HumanResourceType.Waterguy)
        		{
        			Waterguy waterGuy = creature as Waterguy;
        			// A waterguy without water is only skipped when the target still needs water.
        			if (target.getRemainingWaterCost() > 0 && waterGuy.GetWater() < 1) {
        				continue;
        			}
        			if(waterGuy.IsStuckHome()) {
						continue;
						}
        		}
        		
	            // The old path is cleared so a stale one is never reused. Creatures on the
	            // target's own field skip the path search and get distance 0.
	            creature.clearCachedPath();
				if (creature.ParentField == target.ParentField)
				{
					out_creatureList.Add(creature);
					creature.CachedDistanceToTarget = 0;
				}
				else if (creature.findPath(target, true, true))
				{
					out_creatureList.Add(creature);
				}
	        }
	    }
	        	
    	// Sorting by distance and trimming keeps the nearest creatureCount creatures.
    	out_creatureList.Sort(m_HumanResourceComparer);
    	// take up to creatureCount first creatures
        if (out_creatureList.Count > creatureCount)
        {
        	out_creatureList.RemoveRange(creatureCount, out_creatureList.Count - creatureCount);
        }
        
        bool firstItem = false;
        CreatureBase tmpCreature = null;
        for (int i = 0; i < out_creatureList.Count; ++i)
		{
			tmpCreature = out_creatureList[i];
			if (firstItem)
			{
				// since we did findPath above for the first creature, we need to
				// do it for all the other creatures, because they don't have cached path.
				tmpCreature.clearCachedPath();
				if (!tmpCreature.findPath(target, false, true))
				{
					// Dropped creatures are not replaced by trimmed ones, so fewer than
					// creatureCount may come back. Decrementing i keeps the loop on the element
					// that moved into this index.
					out_creatureList.Remove(tmpCreature);
					--i;
					continue;
				}
			}
			else
			{
				firstItem = true;
			}
			// Runs for every creature that is kept, including the first.
			tmpCreature.performMultijobReserveOnCachedPath();
		}
    }
    
    public CreatureBase FindFirstCreature(ObjectBase target)
    {
    	// Types are tried in the key order of the target's dictionary. An empty list falls through
    	// to the next type.
    	foreach (HumanResourceType creatureType in target.getCreatureTypesList().Keys)
    	{
    		if (m_HumanResourceBase[(int) creatureType] == null)
    		{
    			continue;
    		}
    		foreach (CreatureBase creature in m_HumanResourceBase[(int) creatureType])
    		{
    			// Returns the first registered creature without checking whether it is busy or
    			// dazed.
    			return creature;
    		}
    	}
    	return null;
    }

    #region Resource

    /// <summary>
    /// Resource class. Each instance is bound to its ResFrame, where
    /// it is supposed to be shown and blink.
    /// </summary>
    public class Resource{

        public Resource(ResFrame resFrame)
        {
            m_ResFrame = resFrame;
        }

        /// <summary>
        /// The count of the resource.
        /// </summary>
        private int count;
        /// <summary>
        /// Gets or sets the count of the resource and updates the gui, where the value is shown.
        /// </summary>
        /// <value>The count for the resource.</value>
        public int Count
        {
            get{ return count; }
            set
            {
                count = value;
                // The label is updated on every set, so the frame must not be null.
                m_ResFrame.LabelCount = count.ToString();
            }
        }
        /// <summary>
        /// Blinks when the resource can´t be afforded. Notifies the player.
        /// </summary>
        public void Blink()
        {
            // Each call starts a new coroutine on the frame.
            m_ResFrame.StartCoroutine(m_ResFrame.Blink());
        }
        /// <summary>
        /// Stops the blinking of the resource.
        /// </summary>
        public void StopBlink()
        {
            m_ResFrame.StopBlink();
        }

        /// <summary>
        /// The ResFrame, where the resource is shown in the gui.
        /// </summary>
        public ResFrame m_ResFrame{ get; private set; }

        /// <summary>
        /// Raised only by AddResources. Subtractions leave it unchanged.
        /// </summary>
        public int Gathered;

        /// <summary>
        /// The subtitle type of the problem for the resource.
        /// </summary>
        private IngameSubtitles.SubtitleType m_ProblemType;
        /// <summary>
        /// Gets or sets the type of the problem for the resource.
        /// </summary>
        /// <value>The type of the problem.</value>
        public IngameSubtitles.SubtitleType ProblemType
        {
            get { return m_ProblemType; }
            set { m_ProblemType = value; }
        }
    }
    #endregion
}
