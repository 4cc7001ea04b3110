/*
 * Runs one level of a building-fire game on a StageLayer and serves as the base that concrete
 * missions fill with apartments (Wohnungen). BeginGame starts a timed sequence that shows the
 * level banner, starts music, registers window events, calls the subclass's OnStartMission, ticks
 * LevelDuration once per second, and finally places the ramp and a hero. Game state lives in the
 * flags isGameOver and ChangeLevelHasBegan. BEGIN_GAME_OVER and BEGIN_CHANGE_LEVEL each check
 * these flags, so once either ending starts, the other cannot. Helpers let subclasses select
 * apartments by fire or window state, set fires, award points and throw items out of windows.
 */
using System;
using CocosSharp;
using Box2D.Dynamics;
using System.Collections.Generic;

namespace FireFire
{
	public abstract class MissionBase
	{
		/// <summary>
		/// Layer holds the scene graph, the scheduler, the physics World and the house used by
		/// every method here.
		/// </summary>
		public readonly StageLayer Layer;
        /// <summary>
        /// Apartments are stored floor by floor: GetWohnung reads index y * FensterProEtage + x, so
        /// subclasses must add them in that order. The 5 * 7 value is only an initial capacity.
        /// </summary>
        public readonly List<CCWohnung> Wohnungen;
        public readonly List<CCProtagonist> Protagonisten;
        public readonly OsSound BackgroundMusic;
        /// <summary>
        /// isGameOver and ChangeLevelHasBegan are never reset in this class, so a mission instance
        /// can end only once.
        /// </summary>
        private bool isGameOver;

		public abstract void OnStartMission();
        
        /// <summary>
        /// Kept in a field so BEGIN_CHANGE_LEVEL can unschedule the exact delegate that was
        /// scheduled.
        /// </summary>
        private Action<float> GameDurationProcedure;
        private bool ChangeLevelHasBegan;

        public TimeSpan LevelDuration {get;set;}
        /// <summary>
        /// Subclasses set this as the target time, and IsLevelTimeLinePassed compares LevelDuration
        /// against it.
        /// </summary>
        public TimeSpan LevelTimeLine {get;protected set;}
        protected int LevelIteration { get; set; }
        public CCRampe Rampe { get; private set; }
        /// <summary>
        /// Subclasses set this. GetZufallWohnung uses it as the floor range, so it must match the
        /// rows actually in Wohnungen.
        /// </summary>
        public int EtagenAnzahl { get; protected set; }
        public int FensterProEtage { get; protected set; }
        public IStage Stage { get { return Layer; } }
        public MovablesSpriteBatch Movables { get { return Layer.Movables; } }
        public bool IsRaining { 
            get 
            { 
                // A layer without weather counts as not raining, so no null check is needed at the
                // call site.
                if (Layer.Wetter == null) return false; 
                return Layer.Wetter.IsRaining; 
            }
        }

        public bool InBonusModus {get;private set;}

		public MissionBase(StageLayer layer)
		{
            FensterProEtage = 5;
            LevelIteration = 1;
			Layer = layer;
			Wohnungen = new List<CCWohnung>(5 * 7);
			Protagonisten = new List<CCProtagonist>(5);
            // Cycles through five music tracks by level, e.g. level 7 gives 1 + 7 % 5 = track 3,
            // and the track number always falls between 1 and 5.
            BackgroundMusic = new OsSound("HintergrundMusik-" + (1 + LM.I.LevelCount % 5));
		}

        public virtual CCScene NextScene
        {
            get { return StageLayer.GetScene(LM.I.MainWindow); }
        }

		/// <summary>
		/// Timeline from the call: windows are blocked and the banner blinks every 0.5 s. At 4 s
		/// music starts and the banner is removed. At 4.5 s events are registered, OnStartMission
		/// runs and the duration timer starts. At 7 s the ramp and the first hero appear.
		/// </summary>
		public void BeginGame()
		{
            BlockAllFenster(true);
            var label = GetMittelInfoLabel("Level " + LM.I.LevelCount, CCColor3B.Red);
            Layer.AddChild(label, 500);

            LM.I.ResetLevelStatistics();

			Action<float> CreateGame = (t) =>
				{
                    BackgroundMusic.Play(true);
                    Layer.ScheduleOnce((t2) => {
                        // LevelDuration is reset here, not at t=0, so the 4.5 s intro is not
                        // counted as play time.
                        LevelDuration = TimeSpan.FromSeconds(0);
                        // Subscribing before OnStartMission means only apartments already in
                        // Wohnungen at this point get window handlers.
                        AnmeldeAlleBenoetigteEvents();
                        OnStartMission();

                        GameDurationProcedure = (t3) => {
                            LevelDuration += TimeSpan.FromSeconds(1);
                            OnGameDuration();
                        };

                        Layer.Schedule(GameDurationProcedure, 1);
                    }, 0.5f);
                    
                    Layer.ScheduleOnce((t2) => {
                        AddRampe();
                        var pro = AddProtagonist();
                        // Only the first hero loads stored item properties. Respawned heroes from
                        // OnProtagonistKilled do not.
                        pro.LoadItemProperties();
                    }, 3);

                    Layer.RemoveChild(label);
				};

            Layer.Schedule((t) => { label.Visible = !label.Visible; }, 0.5f, 6, 0);
            Layer.ScheduleOnce(CreateGame, 4);
		}

        public virtual void OnGameDuration()
        {
        }
                
        /// <summary>
        /// Guarded by both flags, so a level that is already finishing cannot also end as game
        /// over. At +2 s it shows the label and plays the sound. At +5.5 s it cleans up, moves
        /// level statistics into the global totals, and asks for a name if the score is 100 or
        /// higher, otherwise it opens the high-score screen.
        /// </summary>
        protected void BEGIN_GAME_OVER()
        {
            if (isGameOver || ChangeLevelHasBegan) return;
            
            isGameOver = true;
                        
            BlockAllFenster(true);
            BackgroundMusic.Stop();
            
            Layer.ScheduleOnce((t) => {
                
                var label = GetMittelInfoLabel("Game Over", CCColor3B.Red);
                Layer.AddChild(label, 900);                                
                OsSound.PlaySound("GameOver");
                
                Layer.ScheduleOnce((t2) => {
                    Layer.CleanupResourcen();
                    LM.I.OvertakeLevelStatistics();
                    if(LM.I.GlobalStatistics.Points >= 100) 
                    {
                        GameController.ShowNameInputDialog(LM.I.GlobalStatistics.Points);
                    }
                    else 
                    {                
                        ChangeToHighScoreLayer();
                    }
                }, 3.5f);
            }, 2);            
        }

        /// <summary>
        /// Stops the duration timer and music at once, so LevelDuration stays frozen at the moment
        /// of success. After 3 s it removes the heroes and ramp, stops sparks from igniting windows
        /// and shows the success label. After another 3.5 s it cleans up and loads the next level.
        /// </summary>
        protected void BEGIN_CHANGE_LEVEL()
        {
            if (isGameOver) return;
            if (ChangeLevelHasBegan) return;

            ChangeLevelHasBegan = true;
            if (GameDurationProcedure != null)
            {
                Layer.Unschedule(GameDurationProcedure);
            }

            BackgroundMusic.Stop();            
            GameSound.PlayBing();
            
            Layer.ScheduleOnce((t) => {

                RemoveProtagonistenAndRampe();

                SetAllFensterInfalmableByFunken(false);
                Layer.AddChild(GetMittelInfoLabel("Well Done!"), 900);
                                
                Layer.ScheduleOnce((t2) => {
                    Layer.CleanupResourcen();
                    ChangeToNextLevel();
                }, 3.5f);                                
            }, 3);            
        }
        
        #region Events
        public virtual void AnmeldeAlleBenoetigteEvents()
        {
            foreach (var w in Wohnungen)
            {
                w.Fenster.OpenChanged += WindowOpenChanged;
                w.Fenster.Broken += WindowBroken;
                w.Fenster.Exploded += WindowExploded;
            }
        }

        /// <summary>
        /// The order of the checks matters: the nothing-burning test runs first, so if both flags
        /// are set, the level ends in success.
        /// </summary>
        public virtual void OnFireStateChanged(WohnungEventArgs args)
        {
            if (args.IsNothingBurning)
            {
                BEGIN_CHANGE_LEVEL();
            }
            else if (args.IsEverythingBurning)
            {
                BEGIN_GAME_OVER();
            }
        }
        		
        public virtual void WindowOpenChanged(CCFenster fenster)
        {
        }

		/// <summary>
		/// Not virtual, unlike the other handlers, so subclasses cannot react to broken windows
		/// through this method.
		/// </summary>
		public void WindowBroken(CCFenster fenster)
		{
		}

        public virtual void WindowExploded(CCFenster fenster, int funkenZahl)
        {
        }
        #endregion
        
        /// <summary>
        /// The spawn x is random with a 20-unit margin on each side. y is capped at the lower of
        /// visible height minus 200 scaled units and the house jump height, then randomized between
        /// 500 scaled units plus the empty margin and that cap.
        /// </summary>
        public CCProtagonist AddProtagonist() {
			float r = Layer.ReferenzScale;
            int x = CCRandom.GetRandomInt(20,
					(int)Layer.VisibleBoundsWorldspace.Size.Width - 20);
			int y = (int)(Layer.VisibleBoundsWorldspace.Size.Height - (200f * r));
			y = Layer.Haus.GetJumpHeight() > y ?
            	y : (int)Layer.Haus.GetJumpHeight();
			var min_y = (int)((500f) * r + Layer.LeerAbstand());
			y = CCRandom.GetRandomInt(min_y, y);
			var hero = new CCProtagonist();
			
			hero.Position = new CCPoint(x, y);
			hero.Scale = r;
			hero.Killed += OnProtagonistKilled;
            hero.JumpFailed += OnJumpFailed;
            // Reach is the house jump height plus 75, both scaled, plus the same empty margin used
            // for the spawn floor.
            hero.MaxJumpHeight = (75 + Layer.Haus.GetJumpHeight()) * r + Layer.LeerAbstand();
						
			// Z-order 500 draws heroes above the ramp, which AddRampe adds at 499.
			Layer.AddChild(hero, 500);

			hero.AddToWorld(Layer.World);
            
			Protagonisten.Add(hero);			
            return hero;
		}
		
		/// <summary>
		/// Unsubscribes before removing so a dead hero raises no further callbacks. Its contact
		/// statistics are folded into the level statistics.
		/// </summary>
		private void OnProtagonistKilled(CCProtagonist hero)
		{
			hero.Killed -= OnProtagonistKilled;
            hero.JumpFailed -= OnJumpFailed;            
			Protagonisten.Remove(hero);
            hero.ContactInfo.OvertakeTo(LM.I.LevelStatistics);
			
			if (Protagonisten.Count == 0)
			{
                // A life is lost only while the level is still running, so heroes cleared by a
                // level change or game over cost nothing.
                if (!ChangeLevelHasBegan && !isGameOver) 
                {
                    LevelManager.Instance.LiveCount -= 1;
                    Layer.StatusLayer.UpdateHerzenAnzeige();
        		    LevelManager.Instance.Level.Rampe.LoadDeathProperties();
        		    CCProtagonist.ResetItemProperties();
                }

                // Lives left means a respawn after 1 s, re-checking the flags because the level
                // may have ended in the meantime. With zero lives, BEGIN_GAME_OVER is called, but
                // its guard ignores the call if a level change has already begun.
                if (LevelManager.Instance.LiveCount > 0)
                {
                    Layer.ScheduleOnce((t) =>
                                {
                                    if(!ChangeLevelHasBegan && !isGameOver) 
                                    {
                                        AddProtagonist();
                                    }
                                }, 1f);
                }
                else
                {
			        BEGIN_GAME_OVER();
		        }
			}
		}
        
        /// <summary>
        /// The odds of an event drop as levels rise: chance = 24 - 2 * level, e.g. level 5 gives
        /// 14. From level 12 on it is clamped to 0, so the random test passes on every failed jump.
        /// Bonus mode suppresses these events entirely.
        /// </summary>
        protected virtual void OnJumpFailed(CCProtagonist hero)
        {
            int chance = 24 - (LM.I.LevelCount * 2);
            if(chance < 0) chance = 0;
            
            if (!InBonusModus && CCRandom.GetRandomInt(0, chance) == 0)
            {
                // Values 0 and 1 spawn a turbine item, 2 and 3 ignite a calm apartment, and 4
                // intensifies an existing fire.
                int type = CCRandom.GetRandomInt(0, 4);
                switch (type)
                {
                    case 0:
                    case 1:
                        ItemTurbine.Generate();
                        break;

                    case 2:
                    case 3:
                        BurnNotBurningWindow();
                        break;

                    case 4:
                        BurnBurningWindow();
                        break;
                }
            }
        }
        private void BurnNotBurningWindow()
        {
            var list = GetWohnungen(WSelector.NotBurning);
            if (list.Count > 0)
            {
                list.Zufall().Burn(1);                
            }
        }

        /// <summary>
        /// Only fires below CCWohnung.MaxBurn can grow. If every burning apartment is at maximum,
        /// or none burn, a new apartment is ignited instead.
        /// </summary>
        private void BurnBurningWindow()
        {
            var burningWohnungen = GetWohnungen(WSelector.Burning);
            var list = new List<CCWohnung>();
            foreach(var w in burningWohnungen)
            {
                if (w.BurnStufe < CCWohnung.MaxBurn) list.Add(w);
            }

            if (list.Count > 0)
            {
                list.Zufall().Burn();
            }
            else BurnNotBurningWindow();
        }
        		
		private void AddRampe()
		{
			var rampe = new CCRampe();            
			
			rampe.Scale = Layer.ReferenzScale;
			// The ramp is horizontally centered at world-scaled height 116 plus the same empty
			// margin the hero spawn uses.
			rampe.Position = new CCPoint(Layer.VisibleBoundsWorldspace.Center.X, StageLayerBase.WRS(116f) + Layer.LeerAbstand());
            			
			if (StageLayerBase.IsDebugMode)
            {
				// In debug mode the ramp is drawn half-transparent so the physics bodies behind it
				// stay visible.
				rampe.Opacity = 120;
            }
            
			Layer.AddChild(rampe, 499);
			rampe.AddToWorld(Layer.World);
            
			Rampe = rampe;
		}

        /// <summary>
        /// Rampe is read without a null check, so this expects AddRampe to have run. Heroes are
        /// only flagged for destruction here, not removed.
        /// </summary>
        private void RemoveProtagonistenAndRampe()
        {
            Rampe.ReadyForDestroy = true;
            // Makes up to two passes: if enumerating the heroes throws, one retry is made, and a
            // failure on the second pass is swallowed.
            for (int i = 0; i < 2; i++)
            {
                try 
                {
                    foreach (var pro in Protagonisten)
                    {
                        pro.ReadyForDestroy = true;
                    }
                }
                catch
                {
                    continue;
                }
                break;
            }
        }
        
        /// <summary>
        /// The statistics step comes after the increment and before the reset, so the totals
        /// include the finished level and the next level starts from zero.
        /// </summary>
        private void ChangeToNextLevel()
        {
            LevelManager.Instance.LevelCount += 1;
            LM.I.OvertakeLevelStatistics();
            LM.I.ResetLevelStatistics();
            
            // Outside the full version, some hero item properties are cleared on each level
            // change.
            if (!GameController.IsFullVersion) 
            {
                CCProtagonist.ResetRecoItemPropertiesOnly();
            }
            
            CCScene newScene = ZwischenLayer.GetScene(Layer.Window);
            var transition = new CCTransitionFade(1f, newScene);
            Layer.Director.ReplaceScene(transition);
        }
        
        /// <summary>
        /// The high-score scene receives the level and points as arguments before
        /// LevelManager.Instance.Reset runs, so resetting after ReplaceScene does not lose them.
        /// </summary>
        public void ChangeToHighScoreLayer()
        {
            Layer.ScheduleOnce((t) => {
				var newScene = HighScoreLayer.GetScene(Layer.Window, Layer, LM.I.LevelCount, LM.I.GlobalStatistics.Points);
				var transition = new CCTransitionFade(3, newScene);
                Layer.Director.ReplaceScene(transition);                
                LevelManager.Instance.Reset();
            }, 0.5f);
        }

        /// <summary>
        /// Banner text is centered 250 scaled units above the screen center. Callers choose the
        /// z-order, 500 or 900.
        /// </summary>
        private CCLabelTtf GetMittelInfoLabel(string text, CCColor3B color)
        {
            return new CCLabelTtf(text, "berlin-sans", 56)
			{ 
				Position = new CCPoint(Layer.VisibleBoundsWorldspace.Center.X, Layer.VisibleBoundsWorldspace.Center.Y + (250 * Layer.ReferenzScale)),
				Color = color, HorizontalAlignment = CCTextAlignment.Center, 
				VerticalAlignment = CCVerticalTextAlignment.Center, 
				AnchorPoint = CCPoint.AnchorMiddle
			};
        }
       
        private CCLabelTtf GetMittelInfoLabel(string text) { return GetMittelInfoLabel(text, CCColor3B.Black); }
                
        /// <summary>
        /// True for odd levels from 3 on, e.g. 3, 5 and 7. Level 1 and even levels return false.
        /// </summary>
        protected bool IsWiederholtesStockwerkLevel 
        {
            get {
                return LM.I.LevelCount != 1 && LM.I.LevelCount % 2 == 1;
            }
        }
        
        public static bool GetRandomBool()
        {
             return CCRandom.GetRandomInt(0,1) == 1;
        }
        
        protected void ScheduleOnce(Action<float> selector, float delay)
        {
            Layer.ScheduleOnce(selector, delay);
        }
      
        #region Fensters
        
        public CCWohnung GetZufallWohnung() {
            return GetWohnung(
                CCRandom.Next(0, FensterProEtage),
                CCRandom.Next(0, EtagenAnzahl));
        }
        
        /// <summary>
        /// Row-major lookup, e.g. with 5 windows per floor, x = 2 and y = 3 gives index 17. There
        /// is no bounds check beyond the List indexer.
        /// </summary>
        public CCWohnung GetWohnung(int x, int y) 
        {
			var index = y * FensterProEtage + x;
            return Wohnungen[index];			
        }
        
        public List<CCWohnung> GetBrokenWohnungen()
        {
            var result = new List<CCWohnung>();
            
			foreach (var w in Wohnungen)
            {
                if (w.Fenster.IsBroken)
                {
                    result.Add(w);
                }
            }
            
            return result;
        }
        
		public List<CCWohnung> GetWohnungen(WSelector selector = WSelector.Alle)
		{
			var result = new List<CCWohnung>();

			foreach (var w in Wohnungen)
			{
				switch (selector)
				{
                    case WSelector.Burning:
                        if (w.IsBurning) result.Add(w);
                        break;

                    case WSelector.NotBurning:
                        if (!w.IsBurning) result.Add(w);
                        break;

					case WSelector.Broken:
						if (w.Fenster.IsBroken) result.Add(w);
						break;

                    case WSelector.Exploded:
                        if (w.Fenster.IsExploded) result.Add(w);
                        break;

                    // Closed means not opened, so broken windows that are not opened are included.
                    // Opened explicitly excludes broken windows.
                    case WSelector.Closed:
						if (!w.Fenster.IsOpened) result.Add(w);
						break;

					case WSelector.Opened:
						if (w.Fenster.IsOpened && !w.Fenster.IsBroken) result.Add(w);
						break;
						
					// Covers WSelector.Alle, the default, and any other value by returning every
					// apartment.
					default:
						result.Add(w);
						break;
				}
			}

			return result;
		}
                        
        /// <summary>
        /// Prozent der brennenden Fenster (0-1)
        /// </summary>
        /// <returns>The percent.</returns>
        public float BurningPercent()
        {
            // Float division, e.g. 7 burning of 35 gives 0.2. An empty Wohnungen yields NaN,
            // because 0f / 0 is NaN.
            return (float)GetWohnungen(WSelector.Burning).Count / Wohnungen.Count;
        }

        public float BrokenPercent()
        {
            return (float)GetWohnungen(WSelector.Broken).Count / Wohnungen.Count;
        }

		#endregion
                
        /// <summary>
        /// Returns the first hero in list order, or null when none are alive.
        /// </summary>
        public CCProtagonist GetProtagonist() {
            foreach (var pro in Protagonisten)
            {
                return pro;
            }
            
            return null;
        }
        
        /// <summary>
        /// The default is false, so calling this with no argument unblocks every window.
        /// </summary>
        public void BlockAllFenster(bool block = false)
        {            
            foreach (var w in Wohnungen)
            {
                w.Fenster.IsBlocked = block;
            }
        }
        
        /// <summary>
        /// Makes every apartment non-flammable, cancels their scheduled actions (presumably any
        /// fire spread) and puts out burning ones with Burn(0). InBonusModus is never cleared here.
        /// </summary>
        public void SwitchToBonusModus() 
        {
            InBonusModus = true;
            OsSound.PlaySound("TimDamTimDam");

            foreach (var w in Wohnungen)
            {
                w.Settings.IsInflamebleByFunken = false;
                w.Settings.IsInflamebleByNachbar = false;
                
                w.UnscheduleAll();
                
                if (w.IsBurning)
                {
                    w.Burn(0);
                }
            }
        }
        
        public void SetAllFensterInfalmableByFunken(bool inflamable){
            foreach (var w in Wohnungen)
            {
                w.Settings.IsInflamebleByFunken = inflamable;
            }
        }        
        
        public void SetAllFensterInfalmableByNachbar(bool inflamable){
            foreach (var w in Wohnungen)
            {
                w.Settings.IsInflamebleByNachbar = inflamable;
            }
        }

        /// <summary>
        /// Strictly greater, so the timeline counts as passed only on the tick after LevelDuration
        /// reaches it.
        /// </summary>
        public bool IsLevelTimeLinePassed { get {  return LevelDuration > LevelTimeLine; } }

        /// <summary>
        /// The warning is shown immediately and the fire starts waitTime seconds later, 1.5 s by
        /// default.
        /// </summary>
        protected void AnzuendeMitWarning(CCWohnung wohnung, int burnStufe, float waitTime = 1.5f)
        {
            Layer.ScheduleOnce((t2) => { wohnung.Burn(burnStufe); }, waitTime);
            wohnung.WarningBevoreBreakWindow();
        }

        /// <summary>
        /// Points only count when the hero put the fire out. For example, 3 serial jumps give 10 +
        /// 10 * 3 = 40, two contacts with the same apartment raise this to 100, and more than two
        /// contacts raise it to 200. With no serial jumps, the score stays 10 whatever the
        /// same-apartment count.
        /// </summary>
        protected void AddCalculatedLoeschPoints(WohnungEventArgs woEvent)
        {
            if ((woEvent.BurnedDownByHero))
            {
                var statistics = woEvent.Protagonist.ContactInfo;
                
                int punkte = 10;
                if (statistics.SerialJumpCount > 0)
                {
                    punkte += punkte * statistics.SerialJumpCount;  

                    if (statistics.HasContactedSameWohnung)
                    {
                        if (statistics.SameWohnungContactsCount == 2)
                        {
                            punkte = (int)(punkte * 2.5);
                        }
                        else if (statistics.SameWohnungContactsCount > 2)
                        {
                            punkte = punkte * 5;
                        }
                    }
                }
                                
                LM.I.AddPunkte(punkte, woEvent.Wohnung, true);
            }
        }

        /// <summary>
        /// When the hero extinguished the fire, the reward is either money or an action item,
        /// chosen at random.
        /// </summary>
        protected void GenerateDifferentStuffByLogic(WohnungEventArgs woEvent)
        {
            if ((woEvent.BurnedDownByHero))
            {
                var r = CCRandom.GetRandomInt(0, 1) == 0;
                
                if (r) 
                {
                    GenerateMoneyByLogic(woEvent);
                }
                else 
                {
                    GenerateActionItemsByLogic(woEvent);
                }
            }
            
        }

        protected void GenerateMoneyByLogic(WohnungEventArgs woEvent)
        {           
            if ((woEvent.BurnedDownByHero))
            {
                var w = woEvent.Wohnung;

                var statistics = woEvent.Protagonist.ContactInfo;
                // The amount is drawn between the same-apartment contact count and the serial jump
                // count.
                var random = CCRandom.GetRandomInt(
                    statistics.SameWohnungContactsCount, //Atleast 
                    statistics.SerialJumpCount);
                
                // A money bag is thrown when the amount is at least 6, or when the apartment is
                // out and was touched exactly three times. Its value is clamped to 6..15, e.g. 4
                // becomes 6 and 20 becomes 15. Smaller amounts become coins.
                if (random >= 6 || (!w.IsBurning && statistics.SameWohnungContactsCount == 3))
                {
                    if (random < 6) random = 6;
                    var bag = ItemMoneyBag.Generate(random> 15 ? 15 : random);
                    w.ThrowOutOfWindow(bag);
                }
                else 
                {
                    var coins = ItemGenerator.GenerateCoins(random);
                    w.ThrowOutOfWindow(coins);
                }
            }
        }

        protected void GenerateActionItemsByLogic(WohnungEventArgs woEvent)
        {
            if ((woEvent.BurnedDownByHero))
            {
                var w = woEvent.Wohnung;

                var statistics = woEvent.Protagonist.ContactInfo;                
                ItemBase item = null;
                
                // A fully extinguished apartment with exactly three contacts always yields a good
                // item. Otherwise the item below can be replaced several times in turn.
                if (!w.IsBurning && statistics.SameWohnungContactsCount == 3) 
                {
                    item = ItemGenerator.GenerateRandomGoodActionItem();
                }
                else {
                    item = ItemGenerator.GenerateRandomActionItem();

                    // The later checks override earlier ones: a fun item, then a new window when
                    // more than half the windows are broken, then a bad item outside the full
                    // version, then possibly no item at all.
                    if (CCRandom.GetRandomInt(0, 3) == 0)
                    {
                        item = GenerateFunItem();
                    }

                    if (BrokenPercent() > 0.5 && CCRandom.GetRandomInt(0, 2) == 0)
                    {
                        item = new ItemNewWindow();
                    }

                    if (!GameController.IsFullVersion && CCRandom.GetRandomInt(0, 8) == 8)
                    {
                        item = ItemGenerator.GenerateRandomBadActionItem();
                    }

                    if (CCRandom.GetRandomInt(0, 10) == 10)
                    {
                        item = null;
                    }
                }
                
                if (item != null)
                {
                    w.ThrowOutOfWindow(item);
                }                
            }
        }

        /// <summary>
        /// Picks a bottle or a melon from the random value. Any other value falls back to a random
        /// bad action item.
        /// </summary>
        protected ItemBase GenerateFunItem()
        {
            switch (CCRandom.GetRandomInt(0, 1))
            {
                case 0:
                    return new ItemBottle();
                case 1:
                    return new ItemMelon();
                default:
                    return ItemGenerator.GenerateRandomBadActionItem();
            }
        }
	}
}
