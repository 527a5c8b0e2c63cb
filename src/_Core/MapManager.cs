/*
 * Runs play on the current map. It keeps the loaded maps by name, builds the current map's
 * entities into the shared entity container, and each frame ticks notices, the camera, the player,
 * zombies and NPCs, then checks tile changes that feed the map's script. Input goes first to the
 * game-over screen, the top panel or a running conversation, and only then to play actions. The
 * script, the map's MapEventManager, supplies interaction rules, camera position and events, while
 * this class draws the world, the darkness mask and the HUD. OnSetMap must run before Update,
 * HandleInput or Draw do anything.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace _Core
{
    /// <summary>
    /// The maps of the chapter being played and the play on the current one: the player, the AI,
    /// combat, interaction, conversations, panels, the HUD and the camera.
    /// </summary>
    public class MapManager
    {
        /// <summary>
        /// Game logic runs only in Playing; MAIN_MENU is another name for the same value as
        /// ChangeToMainMenu.
        /// </summary>
        public enum State
        {
            Playing,
            ChangeToMainMenu,
            MAIN_MENU = ChangeToMainMenu,
            ChapterCompleted,
            GameOver,
        }

        /// <summary>A panel of pages of text (computer, e-mail, TV, help, information, dead body) or a keypad.</summary>
        public class Panel
        {
            public string Kind;
            public string Texture;
            public List<string> Titles = new List<string>();
            public List<string> Pages = new List<string>();
            /// <summary>
            /// Index of the page shown; HandlePanelInput advances it on A and drops the panel once
            /// it passes the last page.
            /// </summary>
            public int Page;
            public bool IsKeypad;
            /// <summary>
            /// Compared as its decimal text with the typed digits, which are at most four: passcode
            /// 42 matches the entry "42".
            /// </summary>
            public int Passcode;
            /// <summary>
            /// Digits typed so far, shown padded with underscores to four places.
            /// </summary>
            public string Entered = string.Empty;
            public string Message = string.Empty;
            public EventHandler OnSuccess;
            public EventHandler OnCancel;
        }

        public class Notice
        {
            public string Icon;
            public string Text;
            /// <summary>
            /// Milliseconds left; Update counts it down and removes the notice at 0 or below.
            /// </summary>
            public int Time;
        }

        /// <summary>
        /// Container list indexes used directly: one for effects that may follow an entity, one for
        /// items, corpses and anything ListOf does not place elsewhere.
        /// </summary>
        public const int LayerEffects = 3;
        public const int LayerObjects = 4;
        const int NoticeTime = 3000;
        /// <summary>
        /// World units, about 1.75 tiles; used for interaction, healing, vaccines and C4.
        /// </summary>
        const int InteractDistance = 56;
        /// <summary>
        /// Half the side of the square box used for tile collision, so each mover is 20 units wide.
        /// </summary>
        const float EntityHalfSize = 10;
        /// <summary>
        /// 8 tiles, 256 world units; halved in stealth.
        /// </summary>
        const int ZombieNoticeDistance = 8 * Map.MapTileSize;
        /// <summary>
        /// A zombie bites anyone closer than this many world units.
        /// </summary>
        const int AttackDistance = 28;
        const int AttackDamage = 10;
        const int AttackDelay = 1000;
        /// <summary>
        /// Two tiles, 64 units: a following ally walks only while farther than this from the
        /// player.
        /// </summary>
        const int FollowDistance = 2 * Map.MapTileSize;
        const int GunfireAttractTime = 3000;
        /// <summary>
        /// Milliseconds from a bite until an infected NPC turns into a zombie.
        /// </summary>
        const int InfectionTime = 30000;
        /// <summary>
        /// Milliseconds a fallen ally lies down before dying unless revived.
        /// </summary>
        const int FallenTime = 6000;
        const int RumbleTime = 200;

        public State state;
        public WeaponPanel weaponPanel = new WeaponPanel();

        Dictionary<string, Map> maps = new Dictionary<string, Map>();
        /// <summary>
        /// Each mover's tile as of the last check, so CheckTileChanges can tell stepping onto a new
        /// tile from standing still.
        /// </summary>
        Dictionary<Entity, Point> lastTiles = new Dictionary<Entity, Point>();
        Vector2 camera;
        /// <summary>
        /// Pan state: panDuration above 0 means a pan is running; panElapsed counts up to it.
        /// </summary>
        Vector2 panFrom;
        Vector2 panTo;
        int panDuration;
        int panElapsed;
        /// <summary>
        /// Milliseconds until the player may fire again; NPCs keep their own AttackCooldown
        /// instead.
        /// </summary>
        int fireCooldown;
        int rumbleTime;
        Vector2 tracerFrom;
        Vector2 tracerTo;
        /// <summary>
        /// Milliseconds the last shot's line stays drawn.
        /// </summary>
        int tracerTime;
        string failMessage = string.Empty;
        Texture2D pixel;
        Texture2D lightTexture;

        public MapManager()
        {
            Conversation = new Conversation();
            PortraitManager = new PortraitManager();
            Panels = new List<Panel>();
            Notices = new List<Notice>();
            DrawMap = true;
        }

        public Map CurrentMap { get; private set; }
        public Entity Player { get; private set; }
        public Conversation Conversation { get; private set; }
        public PortraitManager PortraitManager { get; private set; }
        public List<Panel> Panels { get; private set; }
        public List<Notice> Notices { get; private set; }
        public bool DrawMap { get; set; }
        public bool EnableStealth { get; set; }
        public bool Stealth { get; private set; }
        public bool AllCorpsesAreInteractive { get; set; }
        public bool CanAddMap { get; set; }
        public bool ShowMiniMap { get; set; }

        public string FailMessage
        {
            get { return failMessage; }
        }

        MapEventManager Script
        {
            get { return CurrentMap == null ? null : CurrentMap.MapEventManager; }
        }

        EntityManagerContainer Container
        {
            get { return GameBase.ptr.EntityManagerContainer; }
        }

        public void LoadContent()
        {
            // A 1 by 1 white texture stretched and tinted to draw every rectangle and line.
            pixel = TextureHelper.CreateTexture(GameBase.ptr.GraphicsDevice, 1, 1, Color.White);
            int size = 256;
            Color[] data = new Color[size * size];
            for (int y = 0; y < size; y++)
            {
                for (int x = 0; x < size; x++)
                {
                    // d is the distance from the centre as a fraction of the radius, and the
                    // black's alpha is d squared: 0 at the centre, 0.25 halfway out, 1 at the rim
                    // and clamped to 1 in the corners.
                    float d = Vector2.Distance(new Vector2(x, y), new Vector2(size / 2f)) / (size / 2f);
                    data[y * size + x] = Color.Black * MathHelper.Clamp(d * d, 0, 1);
                }
            }
            lightTexture = new Texture2D(GameBase.ptr.GraphicsDevice, size, size);
            lightTexture.SetData(data);
        }

        public void UnloadContent()
        {
            // Render targets are dropped with the maps, so Draw recreates one for a map added
            // again later.
            pixel?.Dispose();
            lightTexture?.Dispose();
            foreach (Map map in maps.Values)
            {
                map.mainSceneRenderTarget?.Dispose();
                map.mainSceneRenderTarget = null;
            }
            maps.Clear();
        }

        public void InitPlayer(string variantDbKey, string description)
        {
            // Not put in a list here; OnSetMap inserts the player into the entities list for each
            // map.
            Player = CreateEntity(variantDbKey, "player", Vector2.Zero, false);
            Player.Description = description;
        }

        /// <summary>
        /// An entity of an EntityDB template, put in the list of its kind: doors 5, zombies 6, people 7, the rest 4.
        /// </summary>
        public Entity CreateEntity(string template, string key, Vector2 position, bool addToList = true)
        {
            // The template's values from the VariantDB configure the new entity through InitGame.
            VariantContainer variant = (GameBase.ptr.Database.Get(VariantDB.key) as VariantDB).Get(template);
            Entity entity = new Entity(key);
            entity.InitGame(template, variant);
            entity.Position = position;
            // An entity keyed with allySquadName starts out following the player.
            if (key == MapEventManager.allySquadName)
            {
                entity.AIOrder = AIOrder.Follow;
            }
            if (addToList)
            {
                Container[ListOf(entity)].Add(entity);
            }
            return entity;
        }

        public static int ListOf(Entity entity)
        {
            // Picks a container index from Kind; NPCs share the player's list, and unknown kinds
            // fall to LayerObjects.
            switch (entity.Kind)
            {
                case "door": return (int)EntityManagerType.DOOR;
                case "zombie": return (int)EntityManagerType.ENEMY;
                case "npc":
                case "player": return (int)EntityManagerType.ENTITIES;
                case "effect": return LayerEffects;
            }
            return LayerObjects;
        }

        void ClearMapLists()
        {
            // Clears each container list whose index lies from the effects layer up to the
            // entities list, then the HUD layers, so nothing from the old map survives into the
            // next.
            for (int i = LayerEffects; i <= (int)EntityManagerType.ENTITIES; i++)
            {
                Container[i].Clear();
            }
            Container[(int)UiManager.ZOrder.Hud].Clear();
            Container[(int)UiManager.ZOrder.ShadowHud].Clear();
            // Forgotten tiles mean the first check on the next map only records positions and
            // fires no tile events.
            lastTiles.Clear();
            Panels.Clear();
            Notices.Clear();
            PortraitManager.Entities.Clear();
            Conversation.Clear();
            // Ends any conversation in progress as well as emptying it.
            Conversation.OnFinish(null, EventArgs.Empty);
        }

        /// <summary>
        /// Tears down the current map's entities.
        /// </summary>
        public void OnExit()
        {
            ClearMapLists();
        }

        public void OnChapterFinished(State _state)
        {
            // Leaving Playing stops game logic and input for play; panels are closed and a running
            // conversation is ended.
            state = _state;
            Panels.Clear();
            Conversation.OnFinish(null, EventArgs.Empty);
        }

        public bool ContainsKey(string mapName)
        {
            return maps.ContainsKey(mapName);
        }

        public void Add(string mapName, Map map)
        {
            // Replaces any map already stored under the name.
            maps[mapName] = map;
        }

        /// <summary>
        /// Makes the map current: its entities are placed and the player stands on its start tile.
        /// </summary>
        public void OnSetMap(string mapName)
        {
            ClearMapLists();
            CurrentMap = maps[mapName];
            // The old script is dropped, so Script stays null until a new MapEventManager is built
            // for this map, since its constructor stores itself on the map.
            CurrentMap.MapEventManager = null;
            ShowMiniMap = false;
            foreach (MapEntity mapEntity in CurrentMap.Entities)
            {
                // Each placed entity is created at its tile centre and goes into the list of its
                // kind.
                Entity entity = CreateEntity(mapEntity.Template, mapEntity.Key, CurrentMap.MapToWorld(mapEntity.Tile));
                entity.Rotation = mapEntity.Rotation;
            }
            Player.Position = CurrentMap.MapToWorld(CurrentMap.playerStartTile);
            Player.StopMoving();
            Player.State.canDraw(true);
            Player.State.canUpdate(true);
            Player.Alpha = 1;
            // The player is put first in the entities list, ahead of the map's NPCs.
            Container[(int)EntityManagerType.ENTITIES].Insert(0, Player);
            // Recorded now so the start tile does not count as entering a tile on the first check.
            lastTiles[Player] = Player.PositionTile;
            camera = Player.Position;
            // Cancels any camera pan left from the previous map.
            panDuration = 0;
            state = State.Playing;
        }

        #region State

        public bool CanUpdateGameLogic()
        {
            // Game logic waits while any panel is open or a conversation runs.
            return state == State.Playing && Panels.Count == 0 && !Conversation.IsRunning;
        }

        public bool AcceptGameInput()
        {
            // Play input also waits while the camera pans.
            return CanUpdateGameLogic() && !IsCameraInterpolating();
        }

        public bool IsCameraInterpolating()
        {
            return panDuration > 0;
        }

        public string MusicName()
        {
            return Script == null ? "Zodiac_MainTheme" : Script.MusicName();
        }

        public void PanCamera(Vector2 worldPosition, int durationMs)
        {
            panFrom = camera;
            panTo = worldPosition;
            // At least 1, so a zero-length pan still counts as interpolating until the next Update
            // ends it.
            panDuration = Math.Max(durationMs, 1);
            panElapsed = 0;
        }

        #endregion

        #region Rewards and failure

        public void ShowNotice(string icon, string text)
        {
            Notice notice = new Notice();
            notice.Icon = icon;
            notice.Text = text;
            notice.Time = NoticeTime;
            Notices.Add(notice);
        }

        public void OnPlayerFoundHealth()
        {
            Player.ItemCarrierComponentLookup.Add("item_health");
            ShowNotice("ui_icon_health", "HEALTH PACK");
        }

        public void OnPlayerReceivedHealth()
        {
            OnPlayerFoundHealth();
        }

        public void OnPlayerReceivedAmmo()
        {
            // Ammo is added only when the player carries weapons; the notice shows either way.
            if (Player.IsWeaponUser())
            {
                Player.WeaponsComponentLookup.AddAmmo(20);
            }
            ShowNotice("ui_icon_ammo_bullet", "AMMO");
        }

        public void OnPlayerReceivedKey(string description)
        {
            ShowNotice("ui_icon_key", description);
        }

        public void OnPlayerReceivedItem(string iconSpriteName, string description)
        {
            ShowNotice(iconSpriteName, description);
        }

        public void OnPlayerReceivedWeapon(string weaponName)
        {
            if (!Player.IsWeaponUser())
            {
                Player.Add(new WeaponsComponent(Player, weaponName));
            }
            WeaponsComponent weapons = Player.WeaponsComponentLookup;
            weapons.AddWeapon(weaponName);
            // Switches to the weapon at the last index and highlights the weapon panel.
            weapons.ChangeWeaponByIndex(weapons.NumWeapons() - 1);
            weaponPanel.OnChangeWeapon(0);
            VariantContainer weapon = weapons.CurrentVariant;
            ShowNotice(weapon.Values["Icon"], weapon.GetString(VariantCommonNames.name));
        }

        public void OnPlayerFoundVaccine()
        {
            Player.ItemCarrierComponentLookup.Add("item_vaccine");
            ShowNotice("ui_icon_syringe", "VACCINE");
        }

        public void OnFailedObjective(string message)
        {
            OnFailedObjective(message, Vector2.Zero);
        }

        /// <summary>
        /// The mission has failed: game over, the camera on where it happened.
        /// </summary>
        public void OnFailedObjective(string message, Vector2 worldPosition)
        {
            // Only the first failure counts: a second call, or one after the chapter is done, does
            // nothing.
            if (state != State.Playing)
            {
                return;
            }
            state = State.GameOver;
            failMessage = message;
            // Vector2.Zero stands for no position, so the camera stays where it is.
            if (worldPosition != Vector2.Zero)
            {
                camera = worldPosition;
            }
            Conversation.OnFinish(null, EventArgs.Empty);
            Panels.Clear();
        }

        #endregion

        #region Panels

        void AddPanel(string kind, string texture, List<string> titles, List<string> pages)
        {
            Panel panel = new Panel();
            panel.Kind = kind;
            panel.Texture = texture;
            panel.Titles.AddRange(titles);
            foreach (string page in pages)
            {
                panel.Pages.Add(page);
            }
            // Panels stack: only the last one added is drawn and takes input.
            Panels.Add(panel);
        }

        public void AddHelpPanel(string texture, string title, string text)
        {
            AddPanel("HELP", texture, new List<string> { title }, new List<string> { text });
        }

        public void AddKeyPadPanel(int passcode, EventHandler onSuccess, EventHandler onCancel)
        {
            Panel panel = new Panel();
            panel.Kind = "KEYPAD";
            panel.IsKeypad = true;
            panel.Passcode = passcode;
            panel.OnSuccess = onSuccess;
            panel.OnCancel = onCancel;
            // A keypad's one page is its prompt; its digits live in Entered.
            panel.Pages.Add("ENTER THE DOOR CODE");
            Panels.Add(panel);
        }

        public void AddComputerPanel(string text)
        {
            AddComputerPanel(new List<string> { text });
        }

        public void AddComputerPanel(string page1, string page2)
        {
            AddComputerPanel(new List<string> { page1, page2 });
        }

        public void AddComputerPanel(List<string> pages)
        {
            AddPanel("COMPUTER", string.Empty, new List<string>(), pages);
        }

        /// <summary>
        /// Pages with an icon or title each; empty entries have none.
        /// </summary>
        public void AddComputerPanel(List<string> iconsOrTitles, List<string> pages)
        {
            AddPanel("COMPUTER", string.Empty, iconsOrTitles, pages);
        }

        public void AddEmailPanel(string text)
        {
            AddPanel("E-MAIL", string.Empty, new List<string>(), new List<string> { text });
        }

        public void AddEmailPanel(string page1, string page2)
        {
            AddPanel("E-MAIL", string.Empty, new List<string>(), new List<string> { page1, page2 });
        }

        public void AddTvPanel(string texture, string text)
        {
            AddTvPanel(texture, new List<string> { text });
        }

        public void AddTvPanel(string texture, List<string> texts)
        {
            AddPanel("TV", texture, new List<string>(), texts);
        }

        public void AddInformationPanel(string texture, List<string> titles, List<string> texts)
        {
            AddPanel("INFORMATION", texture, titles, texts);
        }

        public void AddInformationPanel(List<string> textures, List<string> texts)
        {
            // Only the first texture is used; an empty list gives no picture.
            AddPanel("INFORMATION", textures.Count > 0 ? textures[0] : string.Empty, new List<string>(), texts);
        }

        public void AddInformationPanel(string text)
        {
            AddPanel("INFORMATION", string.Empty, new List<string>(), new List<string> { text });
        }

        public void AddDeadBodyPanel(string text)
        {
            AddPanel("DEAD BODY", string.Empty, new List<string>(), new List<string> { text });
        }

        /// <summary>
        /// Removes the panel on top (the keypad once its code was right).
        /// </summary>
        public void RemoveFloatingEntity()
        {
            if (Panels.Count > 0)
            {
                // With no panel open this does nothing.
                Panels.RemoveAt(Panels.Count - 1);
            }
        }

        bool HandlePanelInput(InputState input)
        {
            // Callers reach this only while at least one panel is open.
            Panel panel = Panels[Panels.Count - 1];
            if (panel.IsKeypad)
            {
                for (int digit = 0; digit <= 9; digit++)
                {
                    // Keys.D0 + digit works because D0 to D9, and NumPad0 to NumPad9, run in order
                    // in the Keys enum; a fifth digit is ignored.
                    if ((input.IsKeyPress(Keys.D0 + digit) || input.IsKeyPress(Keys.NumPad0 + digit)) && panel.Entered.Length < 4)
                    {
                        panel.Entered += digit.ToString();
                        panel.Message = string.Empty;
                    }
                }
                // Backspace removes the last digit, if there is one.
                if (input.IsKeyPress(Keys.Back) && panel.Entered.Length > 0)
                {
                    panel.Entered = panel.Entered.Substring(0, panel.Entered.Length - 1);
                }
                if (input.IsSelectA())
                {
                    // A with the right code runs OnSuccess, then removes the panel; a wrong code
                    // clears the entry and shows WRONG CODE until the next digit.
                    if (panel.Entered == panel.Passcode.ToString())
                    {
                        if (panel.OnSuccess != null)
                        {
                            panel.OnSuccess(this, EventArgs.Empty);
                        }
                        Panels.Remove(panel);
                    }
                    else
                    {
                        panel.Message = "WRONG CODE";
                        panel.Entered = string.Empty;
                    }
                }
                else if (input.IsSelectB())
                {
                    // Cancel removes the panel before OnCancel runs, so the handler sees the panel
                    // stack without it.
                    Panels.Remove(panel);
                    if (panel.OnCancel != null)
                    {
                        panel.OnCancel(this, EventArgs.Empty);
                    }
                }
                // Panel input is always consumed, so nothing behind the panel reacts.
                return true;
            }
            if (input.IsSelectA())
            {
                // A steps through pages: on the last of 2 pages, Page becomes 2 and the panel
                // closes.
                panel.Page++;
                if (panel.Page >= panel.Pages.Count)
                {
                    Panels.Remove(panel);
                }
            }
            else if (input.IsSelectB())
            {
                Panels.Remove(panel);
            }
            return true;
        }

        #endregion

        #region Play

        public void Update(GameTime gameTime)
        {
            if (CurrentMap == null)
            {
                return;
            }
            // Elapsed time in whole milliseconds drives every timer below.
            int elapsed = (int)gameTime.ElapsedGameTime.TotalMilliseconds;
            // Copied with ToArray so expired notices can be removed during the loop.
            foreach (Notice notice in Notices.ToArray())
            {
                notice.Time -= elapsed;
                if (notice.Time <= 0)
                {
                    Notices.Remove(notice);
                }
            }
            tracerTime = Math.Max(0, tracerTime - elapsed);
            // Rumble is switched off once its time runs out, even after game over.
            if (rumbleTime > 0 && (rumbleTime -= elapsed) <= 0)
            {
                GamePad.SetVibration(GameBase.ptr.InputState.ActivePlayerIndex(), 0, 0);
            }
            weaponPanel.highlightRemaining = Math.Max(0, weaponPanel.highlightRemaining - elapsed);
            // Notices, the tracer and rumble keep ticking outside Playing; everything after this
            // stops.
            if (state != State.Playing)
            {
                return;
            }
            // A running conversation with no line left is ended here.
            if (Conversation.IsRunning && Conversation.CurrentLine == null)
            {
                Conversation.OnFinish(null, EventArgs.Empty);
            }
            CurrentMap.Update(gameTime);
            UpdateCamera(elapsed);

            if (CanUpdateGameLogic())
            {
                UpdatePlayer(GameBase.ptr.InputState, elapsed);
                // Copies are walked because biting, killing and turning into a zombie move
                // entities between lists during the loop.
                foreach (Entity entity in Container[(int)EntityManagerType.ENEMY].ToArray())
                {
                    UpdateZombie(entity, elapsed);
                }
                foreach (Entity entity in Container[(int)EntityManagerType.ENTITIES].ToArray())
                {
                    if (!entity.IsPlayer())
                    {
                        UpdateNpc(entity, elapsed);
                    }
                }
                foreach (Entity entity in Container[LayerEffects].ToArray())
                {
                    if (entity.Follows != null)
                    {
                        // An effect that follows an entity floats one tile above it.
                        entity.Position = entity.Follows.Position - new Vector2(0, Map.MapTileSize);
                    }
                }
                // Runs after all movement, so tile events see this frame's positions.
                CheckTileChanges();
            }
            if (Script != null)
            {
                Script.Update(gameTime);
            }
        }

        void UpdateCamera(int elapsed)
        {
            if (panDuration > 0)
            {
                panElapsed += elapsed;
                float t = Math.Min(1, panElapsed / (float)panDuration);
                // The first half of the pan moves from the start to the target, the second back to
                // the script's camera position; a 2000 ms pan reaches the target at 1000 ms. home
                // is read each frame, so it tracks a moving player.
                Vector2 home = Script == null ? Player.Position : Script.CameraPosition();
                // there and back again
                camera = t < 0.5f ? Vector2.Lerp(panFrom, panTo, t * 2) : Vector2.Lerp(panTo, home, (t - 0.5f) * 2);
                if (t >= 1)
                {
                    panDuration = 0;
                }
            }
            else if (Script != null)
            {
                // Without a pan the camera follows the script; with no script it stays still.
                camera = Script.CameraPosition();
            }
        }

        void CheckTileChanges()
        {
            // Movers are the entities list, which includes the player, and the enemies.
            List<Entity> movers = new List<Entity>(Container[(int)EntityManagerType.ENTITIES]);
            movers.AddRange(Container[(int)EntityManagerType.ENEMY]);
            foreach (Entity entity in movers)
            {
                Point tile = entity.PositionTile;
                Point last;
                // The first time an entity is seen, its tile is only recorded.
                if (!lastTiles.TryGetValue(entity, out last))
                {
                    lastTiles[entity] = tile;
                }
                else if (last != tile)
                {
                    lastTiles[entity] = tile;
                    // Deleted entities, and any change outside Playing, update the record but fire
                    // no tile event.
                    if (Script != null && !entity.State.IsDeleted && state == State.Playing)
                    {
                        Script.OnChangeTile(entity);
                    }
                }
            }
        }

        static readonly Keys[] leftKeys = { Keys.Left, Keys.A };
        static readonly Keys[] rightKeys = { Keys.Right, Keys.D };
        static readonly Keys[] upKeys = { Keys.Up, Keys.W };
        static readonly Keys[] downKeys = { Keys.Down, Keys.S };

        static bool AnyDown(InputState input, Keys[] keys)
        {
            foreach (Keys key in keys)
            {
                if (input.IsKeyDown(key))
                {
                    return true;
                }
            }
            return false;
        }

        void UpdatePlayer(InputState input, int elapsed)
        {
            // Timers below tick down even on frames where the player can't act.
            Player.MovedThisFrame = false;
            AwarenessComponent awareness = Player.AwarenessComponentLookup;
            awareness.AttractingAwarenessTime = Math.Max(0, awareness.AttractingAwarenessTime - elapsed);
            fireCooldown = Math.Max(0, fireCooldown - elapsed);
            // No movement, aiming or firing while the player is disabled or the camera pans.
            if (!Player.State.CanUpdate || IsCameraInterpolating())
            {
                return;
            }
            GamePadState pad = input.CurrentGamePadStates[(int)input.ActivePlayerIndex()];
            // Stick Y is up-positive while screen Y grows downwards, so Y is flipped; keys then
            // add whole steps on top.
            Vector2 direction = pad.ThumbSticks.Left * new Vector2(1, -1);
            if (AnyDown(input, leftKeys)) direction.X -= 1;
            if (AnyDown(input, rightKeys)) direction.X += 1;
            if (AnyDown(input, upKeys)) direction.Y -= 1;
            if (AnyDown(input, downKeys)) direction.Y += 1;
            // A squared length of 0.1, about 0.32 of full tilt, is the dead zone.
            if (direction.LengthSquared() > 0.1f)
            {
                direction.Normalize();
                Player.Facing = direction;
                // Speed is per 16.67 ms frame, scaled by elapsed time: speed 2 for 33 ms moves
                // about 4 units, or 2 in stealth.
                Move(Player, direction * Player.Speed * (Stealth ? 0.5f : 1) * elapsed / 16.67f);
            }
            // the right stick aims
            Vector2 aim = pad.ThumbSticks.Right * new Vector2(1, -1);
            if (aim.LengthSquared() > 0.1f)
            {
                // The right stick overrides the facing set by movement, so the player can walk one
                // way and shoot another.
                Player.Facing = Vector2.Normalize(aim);
            }
            // Fire is held, not pressed; fireCooldown limits the rate to the weapon's FireDelay.
            if ((input.IsKeyDown(Keys.Space) || pad.IsButtonDown(Buttons.RightTrigger)) && fireCooldown <= 0)
            {
                Fire(Player);
            }
        }

        bool Overlaps(Vector2 position)
        {
            for (int corner = 0; corner < 4; corner++)
            {
                // Corners 0 to 3 are top-left, top-right, bottom-left and bottom-right of the 20
                // by 20 box; Floor keeps negative coordinates on negative tiles, which count as
                // walls.
                Vector2 point = position + new Vector2(corner % 2 == 0 ? -EntityHalfSize : EntityHalfSize, corner < 2 ? -EntityHalfSize : EntityHalfSize);
                if (CurrentMap.IsBlocked(new Point((int)Math.Floor(point.X / Map.MapTileSize), (int)Math.Floor(point.Y / Map.MapTileSize))))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Moves an entity, sliding along walls and closed doors.
        /// </summary>
        public void Move(Entity entity, Vector2 delta)
        {
            Vector2 position = entity.Position;
            // X and Y move separately, so a diagonal blocked on one axis still slides along the
            // other.
            if (!Overlaps(position + new Vector2(delta.X, 0)))
            {
                position.X += delta.X;
            }
            else if (delta.Y == 0)
            {
                // Only a move straight along X into something calls SlideToOpening to shift Y
                // towards an open row.
                position.Y = SlideToOpening(position.Y, position.X, Math.Sign(delta.X), Math.Abs(delta.X), false);
            }
            if (!Overlaps(position + new Vector2(0, delta.Y)))
            {
                position.Y += delta.Y;
            }
            else if (delta.X == 0)
            {
                // The same for a move straight along Y, shifting X towards an open column.
                position.X = SlideToOpening(position.X, position.Y, Math.Sign(delta.Y), Math.Abs(delta.Y), true);
            }
            // MovedThisFrame is false when both axes were blocked and no slide happened.
            entity.MovedThisFrame = position != entity.Position;
            entity.Position = position;
        }

        /// <summary>
        /// Blocked while walking straight at a wall: when the tile ahead in the entity's own row (or column), or in the
        /// nearest neighbouring one, is open, it slides towards that row's middle, so that one-tile doors and corridors
        /// are easy to walk into.
        /// </summary>
        float SlideToOpening(float across, float along, int direction, float step, bool vertical)
        {
            int size = Map.MapTileSize;
            int own = (int)Math.Floor(across / size);
            int ahead = (int)Math.Floor(along / size) + direction;
            // The nearest neighbour is the row on the side of the tile's middle where the entity
            // stands: across 70 lies in row 2 (64 to 96), 6 units in, so row 1.
            int nearest = across - own * size < size / 2f ? own - 1 : own + 1;
            foreach (int row in new int[] { own, nearest })
            {
                float middle = row * size + size / 2f;
                Point tile = vertical ? new Point(row, ahead) : new Point(ahead, row);
                // The entity's own row is tried first. A row qualifies when the tile ahead in it
                // is free and its middle lies within 22 units (32 - 10); for across 70, row 2's
                // middle 80 is 10 away.
                if (!CurrentMap.IsBlocked(tile) && Math.Abs(middle - across) < size - EntityHalfSize)
                {
                    // Moves at most one step towards the middle: with step 3 and across 70 the
                    // result is 73; within a step it snaps to 80.
                    return Math.Abs(middle - across) <= step ? middle : across + Math.Sign(middle - across) * step;
                }
            }
            // No opening nearby: the entity stays put on that axis.
            return across;
        }

        /// <summary>
        /// Shortest way over open tiles, 4 neighbours, the goal's own tile allowed.
        /// </summary>
        public List<Point> FindPath(Point from, Point to)
        {
            // A breadth-first search over a grid built fresh each call, so it always sees current
            // door states.
            int width = CurrentMap.NumTilesX;
            int height = CurrentMap.NumTilesY;
            bool[] blocked = new bool[width * height];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    blocked[y * width + x] = CurrentMap.IsWall(new Point(x, y));
                }
            }
            foreach (Entity door in Container[(int)EntityManagerType.DOOR])
            {
                Point t = door.PositionTile;
                // Closed doors block like walls; door tiles outside the grid are skipped.
                if (door.IsDoorClosed() && t.X >= 0 && t.Y >= 0 && t.X < width && t.Y < height)
                {
                    blocked[t.Y * width + t.X] = true;
                }
            }
            List<Point> path = new List<Point>();
            // Either end outside the grid gives an empty path.
            if (to.X < 0 || to.Y < 0 || to.X >= width || to.Y >= height || from.X < 0 || from.Y < 0 || from.X >= width || from.Y >= height)
            {
                return path;
            }
            int[] previous = new int[width * height];
            for (int i = 0; i < previous.Length; i++)
            {
                previous[i] = -1;
            }
            int start = from.Y * width + from.X;
            int goal = to.Y * width + to.X;
            Queue<int> open = new Queue<int>();
            open.Enqueue(start);
            // previous doubles as the visited mark; the start points to itself so the walk back
            // stops there.
            previous[start] = start;
            int[] dx = { 1, -1, 0, 0 };
            int[] dy = { 0, 0, 1, -1 };
            while (open.Count > 0)
            {
                int current = open.Dequeue();
                if (current == goal)
                {
                    break;
                }
                for (int d = 0; d < 4; d++)
                {
                    int x = current % width + dx[d];
                    int y = current / width + dy[d];
                    int next = y * width + x;
                    // The goal itself may be blocked, a closed door or a wall, so a path can still
                    // end on it.
                    if (x < 0 || y < 0 || x >= width || y >= height || previous[next] != -1 || (blocked[next] && next != goal))
                    {
                        continue;
                    }
                    previous[next] = current;
                    open.Enqueue(next);
                }
            }
            // An unreachable goal gives an empty path.
            if (previous[goal] == -1)
            {
                return path;
            }
            // The path leaves out the start tile and ends with the goal; from equal to to gives an
            // empty path.
            for (int at = goal; at != start; at = previous[at])
            {
                path.Insert(0, new Point(at % width, at / width));
            }
            return path;
        }

        /// <summary>
        /// Walks an entity along the way to a tile; true once it stands there.
        /// </summary>
        bool WalkTo(Entity entity, Point goal, int elapsed)
        {
            // Already on the goal tile with nothing queued: arrived.
            if (entity.PositionTile == goal && entity.Path.Count == 0)
            {
                return true;
            }
            entity.RepathTime -= elapsed;
            // Repaths every 500 ms, when the path runs out, or when the goal differs from the
            // path's end, so moving targets and doors are picked up.
            if (entity.Path.Count == 0 || entity.RepathTime <= 0 || entity.Path[entity.Path.Count - 1] != goal)
            {
                entity.Path.Clear();
                entity.Path.AddRange(FindPath(entity.PositionTile, goal));
                entity.RepathTime = 500;
                if (entity.Path.Count == 0)
                {
                    entity.MovedThisFrame = false;
                    // No path: the entity stops, and reports arrival only if it already stands on
                    // the goal tile.
                    return entity.PositionTile == goal;
                }
            }
            Vector2 next = CurrentMap.MapToWorld(entity.Path[0]);
            Vector2 toNext = next - entity.Position;
            // At least 0.5 units a frame, so an entity with speed 0 still walks.
            float step = Math.Max(entity.Speed, 0.5f) * elapsed / 16.67f;
            // Within one step of the next tile's centre it snaps there and drops that tile from
            // the path.
            if (toNext.Length() <= step)
            {
                entity.Position = next;
                entity.Path.RemoveAt(0);
            }
            else
            {
                toNext.Normalize();
                entity.Facing = toNext;
                entity.Position += toNext * step;
            }
            entity.MovedThisFrame = true;
            // True only with the path used up and the entity's tile equal to the goal.
            return entity.Path.Count == 0 && entity.PositionTile == goal;
        }

        void UpdateZombie(Entity zombie, int elapsed)
        {
            zombie.MovedThisFrame = false;
            if (!zombie.State.CanUpdate || !zombie.IsAlive())
            {
                return;
            }
            zombie.AttackCooldown = Math.Max(0, zombie.AttackCooldown - elapsed);
            // A zombie's own living target takes priority; otherwise it goes for the player.
            Entity target = zombie.Target != null && zombie.Target.IsAlive() ? zombie.Target : Player;
            if (!target.State.CanUpdate || !target.IsAlive())
            {
                return;
            }
            float distance = Vector2.Distance(zombie.Position, target.Position);
            bool aware = HasNoticed(zombie, target);
            // bites its target, or anyone else who stands in its reach
            Entity victim = distance < AttackDistance ? target : Container[(int)EntityManagerType.ENTITIES].Find(e => e.IsAlive() && e.State.CanUpdate && Vector2.Distance(zombie.Position, e.Position) < AttackDistance);
            // Whoever is in reach is bitten instead of chased, at most once each 1000 ms;
            // otherwise it chases when aware, then patrols, and else stands still.
            if (victim != null)
            {
                if (zombie.AttackCooldown <= 0)
                {
                    zombie.AttackCooldown = AttackDelay;
                    Bite(victim);
                }
            }
            else if (aware)
            {
                WalkTo(zombie, target.PositionTile, elapsed);
            }
            else if (zombie.AIOrder == AIOrder.Patrol && zombie.Patrol.Count > 0)
            {
                Patrol(zombie, elapsed);
            }
        }

        /// <summary>
        /// A zombie notices its target near enough (half as near in stealth, and then only in front of it), when told to,
        /// or while the player makes noise; a hibernating one only close by.
        /// </summary>
        bool HasNoticed(Entity zombie, Entity target)
        {
            Vector2 toTarget = target.Position - zombie.Position;
            float distance = toTarget.Length();
            // Notice distance is 256 units, or 128 in stealth and then only for a target in the
            // half-plane in front (dot product 0 or more); forced awareness or the player's
            // gunfire noise also count.
            bool aware = distance < ZombieNoticeDistance / (Stealth ? 2 : 1) && (!Stealth || Vector2.Dot(zombie.Facing, toTarget) >= 0) || zombie.AwarenessComponentLookup.IsAware || Player.AwarenessComponentLookup.AttractingAwarenessTime > 0;
            // A hibernating zombie ignores anything beyond 128 units, even noise or forced
            // awareness.
            if (zombie.AIOrder == AIOrder.Hibernate && distance > ZombieNoticeDistance / 2)
            {
                aware = false;
            }
            return aware;
        }

        /// <summary>
        /// A bite hurts more on HARD and less on EASY, infects a human who can be infected, and shakes the pad of a bitten player.
        /// </summary>
        void Bite(Entity victim)
        {
            AwarenessComponent awareness = victim.AwarenessComponentLookup;
            // Damage is 10 on Medium, plus half of 10 for each enum step away: one step above
            // gives 15, one below 5. No rumble or infection when Damage refuses the hit.
            if (!Damage(victim, AttackDamage + ((int)GameBase.ptr.Difficulty - (int)Difficulty.Medium) * AttackDamage / 2))
            {
                return;
            }
            if (victim.IsPlayer())
            {
                if (GameBase.ptr.Vibration)
                {
                    GamePad.SetVibration(GameBase.ptr.InputState.ActivePlayerIndex(), 0.6f, 0.6f);
                    rumbleTime = RumbleTime;
                }
            }
            else if (victim.IsAlive() && awareness.CanBeInfected && !victim.Flags.IsSetFalse(EntityFlag.CanBeInfected) && !awareness.IsInfected)
            {
                // Starts the 30-second countdown that UpdateNpc runs down to the change into a
                // zombie.
                awareness.IsInfected = true;
                awareness.TimeUntilChangeIntoZombie = InfectionTime;
            }
        }

        void Patrol(Entity entity, int elapsed)
        {
            // Patrol points are world positions; integer division by 32 gives their tiles.
            Point goal = new Point((int)(entity.Patrol[entity.PatrolIndex].X / Map.MapTileSize), (int)(entity.Patrol[entity.PatrolIndex].Y / Map.MapTileSize));
            if (WalkTo(entity, goal, elapsed))
            {
                // On arrival the index moves to the next point, wrapping to 0 after the last.
                entity.PatrolIndex = (entity.PatrolIndex + 1) % entity.Patrol.Count;
            }
        }

        static bool IsFollowOrder(AIOrder order)
        {
            return order == AIOrder.Follow || order == AIOrder.FollowMe || order == AIOrder.JoinPlayer || order == AIOrder.HEAL;
        }

        void UpdateNpc(Entity npc, int elapsed)
        {
            npc.MovedThisFrame = false;
            AwarenessComponent awareness = npc.AwarenessComponentLookup;
            // A fallen ally counts down to death and does nothing else until revived or dead.
            if (npc.State.CanUpdate && awareness != null && awareness.TimeUntilDeath > 0)
            {
                // a fallen ally dies unless he is revived in time
                awareness.TimeUntilDeath = Math.Max(0, awareness.TimeUntilDeath - elapsed);
                if (awareness.TimeUntilDeath == 0)
                {
                    Kill(npc);
                }
                return;
            }
            if (!npc.State.CanUpdate || !npc.IsAlive())
            {
                return;
            }
            // Vaccination sets the countdown to -1, which this check skips, so the change never
            // happens.
            if (awareness.IsInfected && awareness.CanBeInfected && awareness.TimeUntilChangeIntoZombie >= 0)
            {
                awareness.TimeUntilChangeIntoZombie = Math.Max(0, awareness.TimeUntilChangeIntoZombie - elapsed);
                if (awareness.TimeUntilChangeIntoZombie == 0)
                {
                    // The turned NPC moves from the entities list to the enemies list and loses
                    // its portrait.
                    Container[(int)EntityManagerType.ENTITIES].Remove(npc);
                    PortraitManager.Remove(npc);
                    npc.BecomeZombie();
                    Container[(int)EntityManagerType.ENEMY].Add(npc);
                    return;
                }
            }
            if (npc.IsWeaponUser())
            {
                // An armed NPC shoots whenever a zombie is in range, while still moving below.
                NpcShoot(npc, elapsed);
            }
            // Vector2.Zero stands for no move order; a scripted move comes before patrol and
            // following.
            if (npc.PositionToMoveTo != Vector2.Zero)
            {
                Point goal = new Point((int)(npc.PositionToMoveTo.X / Map.MapTileSize), (int)(npc.PositionToMoveTo.Y / Map.MapTileSize));
                if (WalkTo(npc, goal, elapsed))
                {
                    npc.PositionToMoveTo = Vector2.Zero;
                }
            }
            else if (npc.AIOrder == AIOrder.Patrol && npc.Patrol.Count > 0)
            {
                Patrol(npc, elapsed);
            }
            else if (IsFollowOrder(npc.AIOrder) && !npc.Flags.AnyTrue(MapEventManager.HoldFlags) && Player.State.CanUpdate && Vector2.Distance(npc.Position, Player.Position) > FollowDistance)
            {
                // Followers keep within 64 units of the player unless a HoldFlags flag holds them
                // in place.
                WalkTo(npc, Player.PositionTile, elapsed);
            }
            else
            {
                // Standing NPCs drop any old path so a later walk repaths at once.
                npc.Path.Clear();
            }
        }

        void NpcShoot(Entity npc, int elapsed)
        {
            npc.AttackCooldown = Math.Max(0, npc.AttackCooldown - elapsed);
            if (npc.AttackCooldown > 0)
            {
                return;
            }
            VariantContainer weapon = npc.WeaponsComponentLookup.CurrentVariant;
            float range = RangeOf(weapon);
            // Shoots the first living zombie in list order within range, not the nearest.
            foreach (Entity zombie in Container[(int)EntityManagerType.ENEMY])
            {
                if (zombie.IsAlive() && Vector2.Distance(zombie.Position, npc.Position) < range)
                {
                    Vector2 facing = zombie.Position - npc.Position;
                    facing.Normalize();
                    npc.Facing = facing;
                    Fire(npc);
                    return;
                }
            }
        }

        static bool IsMelee(VariantContainer weapon)
        {
            return weapon.Values.ContainsKey("melee");
        }

        static float RangeOf(VariantContainer weapon)
        {
            // Range is parsed with the invariant culture, so a "." decimal reads the same whatever
            // the system culture.
            return float.Parse(weapon.Values["Range"], System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Fires the shooter's weapon along its facing: the first enemy on the line within range is hit, walls stop the shot.
        /// A melee weapon strikes within its reach, silently and with no ammo; the player's gunfire draws the zombies unless silenced.
        /// In stealth, a melee strike on an enemy that has not noticed the player kills it at once.
        /// </summary>
        public void Fire(Entity shooter)
        {
            WeaponsComponent weapons = shooter.WeaponsComponentLookup;
            if (weapons == null)
            {
                return;
            }
            VariantContainer weapon = weapons.CurrentVariant;
            bool melee = IsMelee(weapon);
            // The weapon's FireDelay sets the cooldown even when the gun is empty, so clicking on
            // no ammo is rate-limited too.
            int delay = int.Parse(weapon.Values["FireDelay"]);
            if (shooter.IsPlayer())
            {
                fireCooldown = delay;
            }
            else
            {
                shooter.AttackCooldown = delay;
            }
            if (!melee && weapons.Ammo <= 0)
            {
                GameBase.ptr.AudioManager.PlaySound("fire_no_ammo");
                return;
            }
            if (!melee)
            {
                weapons.Ammo--;
                GameBase.ptr.AudioManager.PlaySound("fire_pistol", shooter.Position);
                if (shooter.IsPlayer() && !shooter.ItemCarrierComponentLookup.ContainsKey("item_silencer"))
                {
                    // Unsilenced player gunfire draws zombies for 3000 ms; Max keeps a longer time
                    // already running.
                    shooter.AwarenessComponentLookup.AttractingAwarenessTime = Math.Max(shooter.AwarenessComponentLookup.AttractingAwarenessTime, GunfireAttractTime);
                }
            }
            float range = RangeOf(weapon);
            int damage = int.Parse(weapon.Values["Damage"]);
            if (shooter.IsPlayer())
            {
                // Only the player gets aim assist; NPCs already face their target.
                shooter.Facing = AimDirection(shooter, range);
            }
            Entity hit;
            tracerFrom = shooter.Position;
            // The tracer line is drawn for 80 ms from the shooter to where the shot stopped.
            tracerTo = ShotEnd(shooter, shooter.Facing, range, out hit);
            tracerTime = 80;
            if (hit != null)
            {
                // A stealth kill is a player's melee hit in stealth on anything but an enemy that
                // has noticed the player.
                bool stealthKill = melee && Stealth && shooter.IsPlayer() && !(hit.IsEnemy() && HasNoticed(hit, shooter));
                // Damage equal to the target's hit points kills it outright, unless it is
                // invulnerable.
                Damage(hit, stealthKill ? hit.AwarenessComponentLookup.HitPoints : damage);
                if (stealthKill && !hit.IsAlive())
                {
                    GameBase.ptr.AchievementManager.UpdateAchievementProgress(AchievementType.stealthKillOne);
                    GameBase.ptr.AchievementManager.UpdateAchievementProgress(AchievementType.stealthKillFifty);
                }
            }
        }

        /// <summary>
        /// Where a shot along the direction stops: at the first enemy on the line (hit), a wall, or the end of its range.
        /// </summary>
        Vector2 ShotEnd(Entity shooter, Vector2 direction, float range, out Entity hit)
        {
            Vector2 point = shooter.Position;
            hit = null;
            // Samples every 8 units, within the 14-unit hit radius, so a target on the line is not
            // skipped.
            for (float travelled = 0; travelled < range && hit == null; travelled += 8)
            {
                point = shooter.Position + direction * travelled;
                if (CurrentMap.IsWall(new Point((int)Math.Floor(point.X / Map.MapTileSize), (int)Math.Floor(point.Y / Map.MapTileSize))))
                {
                    break;
                }
                hit = HitAt(point, shooter);
            }
            // Returns the hit point, the first sample inside a wall, or the last sample before the
            // range: with range 100 the samples run 0, 8, ... 96.
            return point;
        }

        /// <summary>
        /// Aim assist: the player's shot turns to the nearest enemy in sight within 30 degrees of where the player faces.
        /// </summary>
        Vector2 AimDirection(Entity shooter, float range)
        {
            Entity best = null;
            float bestDistance = range;
            foreach (Entity enemy in Container[(int)EntityManagerType.ENEMY])
            {
                Vector2 toEnemy = enemy.Position - shooter.Position;
                float distance = toEnemy.Length();
                // 0.86 is about the cosine of 30 degrees; only living, updatable enemies with a
                // clear line count, and the nearest wins.
                if (enemy.IsAlive() && enemy.State.CanUpdate && distance < bestDistance && distance > 0 && Vector2.Dot(toEnemy / distance, shooter.Facing) > 0.86f && InSight(shooter.Position, enemy.Position))
                {
                    best = enemy;
                    bestDistance = distance;
                }
            }
            return best == null ? shooter.Facing : Vector2.Normalize(best.Position - shooter.Position);
        }

        /// <summary>
        /// No wall between the two points.
        /// </summary>
        bool InSight(Vector2 from, Vector2 to)
        {
            float distance = Vector2.Distance(from, to);
            // Samples every 8 units from the start; the end point itself is not tested.
            for (float travelled = 0; travelled < distance; travelled += 8)
            {
                Vector2 point = Vector2.Lerp(from, to, travelled / distance);
                if (CurrentMap.IsWall(new Point((int)Math.Floor(point.X / Map.MapTileSize), (int)Math.Floor(point.Y / Map.MapTileSize))))
                {
                    return false;
                }
            }
            return true;
        }

        Entity HitAt(Vector2 point, Entity shooter)
        {
            // Enemies are checked first, so a zombie beside a person takes the shot; the shooter
            // and allies are never hit.
            foreach (Entity entity in Container[(int)EntityManagerType.ENEMY])
            {
                if (entity.IsAlive() && entity.State.CanUpdate && Vector2.Distance(entity.Position, point) < 14)
                {
                    return entity;
                }
            }
            foreach (Entity entity in Container[(int)EntityManagerType.ENTITIES])
            {
                if (entity != shooter && !entity.IsAlly() && entity.IsAlive() && Vector2.Distance(entity.Position, point) < 14)
                {
                    return entity;
                }
            }
            return null;
        }

        /// <summary>
        /// Takes health unless the entity can't be hurt (false); an ally at no health falls, and can be revived for a short time.
        /// </summary>
        public bool Damage(Entity entity, int amount)
        {
            // Invulnerable entities take nothing, and false tells Bite not to infect or rumble.
            if (entity.Flags.Get(EntityFlag.INVULNERABLE) || entity.Flags.Get(EntityFlag.IsInvincible))
            {
                return false;
            }
            AwarenessComponent awareness = entity.AwarenessComponentLookup;
            awareness.HitPoints -= amount;
            awareness.HasBeenInjured = true;
            // An ally falls only the first time; a fallen ally hit again, with TimeUntilDeath
            // above 0, is killed.
            if (awareness.HitPoints <= 0 && entity.Kind == "npc" && entity.IsAlly() && awareness.TimeUntilDeath == 0)
            {
                awareness.HitPoints = 0;
                awareness.TimeUntilDeath = FallenTime;
                entity.StopMoving();
                // Turned a quarter turn to lie down; a revive turns it back to 0.
                entity.Rotation = MathHelper.PiOver2;
                ShowNotice("ui_icon_health", (entity.Description ?? "ALLY") + " IS DOWN");
            }
            else if (awareness.HitPoints <= 0)
            {
                Kill(entity);
            }
            return true;
        }

        /// <summary>
        /// The player's death ends the game; anyone else is taken out of the living, reported, and stays as a corpse.
        /// </summary>
        public void Kill(Entity entity)
        {
            // The player's death becomes a failed objective with the camera on the body.
            if (entity.IsPlayer())
            {
                OnFailedObjective("You have died!", entity.Position);
                return;
            }
            // Removed from both living lists and kept in the objects list as a corpse.
            Container[(int)EntityManagerType.ENEMY].Remove(entity);
            Container[(int)EntityManagerType.ENTITIES].Remove(entity);
            PortraitManager.Remove(entity);
            if (Script != null)
            {
                Script.OnKilledEntity(entity);
            }
            entity.BecomeCorpse();
            Container[LayerObjects].Add(entity);
        }

        /// <summary>
        /// What A would act on: a prompted tile event under the player, or the nearest entity within reach.
        /// </summary>
        public Entity InteractionTarget()
        {
            Entity best = null;
            float bestDistance = InteractDistance;
            // Scans from the objects list up to the entities list; on equal distance a later list
            // wins, and enemies are never targets.
            for (int i = LayerObjects; i <= (int)EntityManagerType.ENTITIES; i++)
            {
                foreach (Entity entity in Container[i])
                {
                    // The script must exist here; both callers check for it first.
                    if (entity.IsEnemy() || !Script.CanInteract(entity))
                    {
                        continue;
                    }
                    float distance = Vector2.Distance(entity.Position, Player.Position);
                    if (distance <= bestDistance)
                    {
                        best = entity;
                        bestDistance = distance;
                    }
                }
            }
            return best;
        }

        void Interact()
        {
            // A prompted tile event under the player runs instead of any entity interaction.
            MapEventManager.TileEvent tileEvent = Script.PromptEventAt(Player.PositionTile);
            if (tileEvent != null)
            {
                tileEvent.Handler(this, EventArgs.Empty);
                return;
            }
            Entity target = InteractionTarget();
            if (target == null)
            {
                return;
            }
            // Talking comes first, then orders, then the script's own handling such as doors,
            // items and corpses.
            if (Script.CanConverse(target))
            {
                Script.OnStartConversation(target);
            }
            else if (Script.CanTakeOrders(target))
            {
                // Toggles between waiting and following.
                target.AIOrder = target.AIOrder == AIOrder.Wait ? AIOrder.Follow : AIOrder.Wait;
                ShowNotice(string.Empty, (target.Description ?? "ALLY") + (target.AIOrder == AIOrder.Wait ? ": WAIT" : ": FOLLOW"));
            }
            else
            {
                Script.OnInteract(target);
            }
        }

        Entity AdjacentNpc(Predicate<Entity> match)
        {
            foreach (Entity entity in Container[(int)EntityManagerType.ENTITIES])
            {
                // The first match in list order within reach wins, not the nearest.
                if (!entity.IsPlayer() && entity.IsAlive() && Vector2.Distance(entity.Position, Player.Position) <= InteractDistance && match(entity))
                {
                    return entity;
                }
            }
            return null;
        }

        /// <summary>
        /// A health pack revives a fallen ally next to the player, or heals an injured one, or else the player.
        /// </summary>
        void UseHealthPack()
        {
            Entity fallen = Container[(int)EntityManagerType.ENTITIES].Find(e => e.AwarenessComponentLookup != null && e.AwarenessComponentLookup.TimeUntilDeath > 0 && Vector2.Distance(e.Position, Player.Position) <= InteractDistance);
            // UseOne is only reached once a fallen ally is found, so no pack is spent for nothing;
            // the revived ally gets full hit points.
            if (fallen != null && Player.ItemCarrierComponentLookup.UseOne("item_health"))
            {
                fallen.AwarenessComponentLookup.TimeUntilDeath = 0;
                fallen.AwarenessComponentLookup.HitPoints = fallen.AwarenessComponentLookup.MaxHitPoints;
                fallen.Rotation = 0;
                ShowNotice("ui_icon_health", "REVIVED");
                GameBase.ptr.AchievementManager.UpdateAchievementProgress(AchievementType.reviveOneMember);
                GameBase.ptr.AchievementManager.UpdateAchievementProgress(AchievementType.reviveFiftyMembers);
                return;
            }
            // Otherwise an injured NPC in reach is healed, and only then the player.
            Entity patient = AdjacentNpc(e => e.AwarenessComponentLookup.IsInjured());
            if (patient == null && Player.AwarenessComponentLookup.IsInjured())
            {
                patient = Player;
            }
            if (patient != null && Player.ItemCarrierComponentLookup.UseOne("item_health"))
            {
                patient.AwarenessComponentLookup.HitPoints = patient.AwarenessComponentLookup.MaxHitPoints;
                ShowNotice("ui_icon_health", "HEALED");
            }
        }

        void UseVaccine()
        {
            Entity patient = AdjacentNpc(e => e.AwarenessComponentLookup.IsInfected);
            if (patient != null && Player.ItemCarrierComponentLookup.UseOne("item_vaccine"))
            {
                patient.AwarenessComponentLookup.IsInfected = false;
                // -1 stops the countdown that UpdateNpc runs.
                patient.AwarenessComponentLookup.TimeUntilChangeIntoZombie = -1;
                ShowNotice("ui_icon_syringe", "VACCINATED");
                Script.OnVaccinated(patient);
            }
        }

        /// <summary>
        /// C4 blows open the closed door next to the player, where the door has no key.
        /// </summary>
        void UseExplosive()
        {
            foreach (Entity door in Container[(int)EntityManagerType.DOOR])
            {
                // Only a closed door locked by its template and in reach uses a charge; one door
                // per press.
                if (door.IsDoorClosed() && door.IsLockedByTemplate() && Vector2.Distance(door.Position, Player.Position) <= InteractDistance && Player.ItemCarrierComponentLookup.UseOne("item_explosive_c4"))
                {
                    GameBase.ptr.AudioManager.PlaySound("explosion", door.Position);
                    CurrentMap.OpenDoor(door);
                    Script.OnOpenDoor(door);
                    return;
                }
            }
        }

        /// <summary>
        /// The pad's own buttons, without the keys that stand for them in the menus.
        /// </summary>
        struct PadButtons
        {
            InputState input;

            public PadButtons(InputState _input)
            {
                input = _input;
            }

            public bool IsNewPress(Buttons button)
            {
                int i = (int)input.ActivePlayerIndex();
                // A new press is down this frame and up the last, on the active pad only.
                return input.CurrentGamePadStates[i].IsButtonDown(button) && input.LastGamePadStates[i].IsButtonUp(button);
            }
        }

        /// <summary>
        /// Every ally that takes orders is told to follow, or to wait.
        /// </summary>
        void OrderAllAllies(AIOrder order)
        {
            foreach (Entity entity in Container[(int)EntityManagerType.ENTITIES])
            {
                // Only allies that CanTakeOrders are changed; others keep their orders.
                if (Script.CanTakeOrders(entity))
                {
                    entity.AIOrder = order;
                }
            }
            ShowNotice(string.Empty, order == AIOrder.Follow ? "ALL FOLLOW" : "ALL WAIT");
        }

        void ShowInventory()
        {
            string text = Script.MissionTextInventory + "\n";
            foreach (ItemCarrierComponent.Item item in Player.ItemCarrierComponentLookup.Items)
            {
                // Each item gets a line, with its count when above 1, as "x3".
                text += "\n" + item.Description + (item.Count > 1 ? " x" + item.Count : string.Empty);
            }
            if (Player.IsWeaponUser())
            {
                text += "\n\nAMMO: " + Player.WeaponsComponentLookup.Ammo;
            }
            AddPanel("INVENTORY", string.Empty, new List<string>(), new List<string> { text });
        }

        public bool HandleInput(InputState input)
        {
            // Returns whether the input was consumed; false lets others handle it.
            if (CurrentMap == null || Script == null)
            {
                return false;
            }
            if (state == State.GameOver)
            {
                // On game over only A matters: it asks for the main menu and stops all sounds.
                if (input.IsSelectA())
                {
                    state = State.ChangeToMainMenu;
                    GameBase.ptr.AudioManager.StopAllSounds();
                }
                return true;
            }
            if (state != State.Playing)
            {
                return false;
            }
            // Order of priority: panels, then the conversation, then play actions.
            if (Panels.Count > 0)
            {
                return HandlePanelInput(input);
            }
            if (Conversation.IsRunning)
            {
                if (input.IsSelectA())
                {
                    Conversation.PressA();
                }
                else if (input.IsSelectB())
                {
                    Conversation.PressB();
                }
                return true;
            }
            // while a cutscene shows, its own button takes the input
            if (IsCameraInterpolating() || !Player.State.CanUpdate || Script.runningCutscene || Script.entityCutsceneButton != null)
            {
                // While the camera pans, the player is disabled or a cutscene runs, play input is
                // left to others.
                return false;
            }
            if (input.IsSelectA())
            {
                Interact();
                return true;
            }
            if (input.IsNewButtonPress(Buttons.Y))
            {
                ShowInventory();
                return true;
            }
            if ((input.IsKeyPress(Keys.E) || input.IsNewButtonPress(Buttons.RightShoulder)) && Player.IsWeaponUser())
            {
                // E or the right shoulder picks the next weapon index, Q or the left the previous;
                // the weapon panel highlights.
                Player.WeaponsComponentLookup.ChangeWeaponByIndex(Player.WeaponsComponentLookup.CurrentIndex + 1);
                weaponPanel.OnChangeWeapon(0);
                return true;
            }
            if ((input.IsKeyPress(Keys.Q) || input.IsNewButtonPress(Buttons.LeftShoulder)) && Player.IsWeaponUser())
            {
                Player.WeaponsComponentLookup.ChangeWeaponByIndex(Player.WeaponsComponentLookup.CurrentIndex - 1);
                weaponPanel.OnChangeWeapon(0);
                return true;
            }
            PadButtons pad = new PadButtons(input);
            // F or D-pad up orders all to follow; G or D-pad down orders all to wait.
            if (input.IsKeyPress(Keys.F) || pad.IsNewPress(Buttons.DPadUp) || input.IsKeyPress(Keys.G) || pad.IsNewPress(Buttons.DPadDown))
            {
                OrderAllAllies(input.IsKeyPress(Keys.F) || pad.IsNewPress(Buttons.DPadUp) ? AIOrder.Follow : AIOrder.Wait);
                return true;
            }
            // Z or D-pad left turns stealth on, R or D-pad right off; only when the map enables
            // stealth.
            if ((input.IsKeyPress(Keys.Z) || pad.IsNewPress(Buttons.DPadLeft) || input.IsKeyPress(Keys.R) || pad.IsNewPress(Buttons.DPadRight)) && EnableStealth)
            {
                Stealth = input.IsKeyPress(Keys.Z) || pad.IsNewPress(Buttons.DPadLeft);
                ShowNotice(string.Empty, Stealth ? "STEALTH ON" : "STEALTH OFF");
                return true;
            }
            if (input.IsKeyPress(Keys.H) || pad.IsNewPress(Buttons.B))
            {
                UseHealthPack();
                return true;
            }
            if (input.IsKeyPress(Keys.V))
            {
                UseVaccine();
                return true;
            }
            if (input.IsKeyPress(Keys.C))
            {
                UseExplosive();
                return true;
            }
            return false;
        }

        #endregion
        #region Drawing

        SpriteFont Font(FontType font)
        {
            return GameBase.ptr.FontManager.Get(font);
        }

        void DrawRectangle(SpriteBatch spriteBatch, Rectangle rectangle, Color color)
        {
            spriteBatch.Draw(pixel, rectangle, color);
        }

        void DrawIcon(SpriteBatch spriteBatch, string spriteName, Rectangle destination)
        {
            if (string.IsNullOrEmpty(spriteName))
            {
                return;
            }
            SpriteSheetDB db = GameBase.ptr.Database.Get(SpriteSheetDB.key) as SpriteSheetDB;
            SpriteSheet sheet = db.GetSpriteSheetFromTextureName(spriteName);
            spriteBatch.Draw(sheet.Texture, destination, sheet.SourceRectangle(spriteName), Color.White);
        }

        public Matrix CameraTransform()
        {
            // Centres the camera on screen; the int cast keeps the world on whole pixels.
            return Matrix.CreateTranslation(Resolution.WidthHalf - (int)camera.X, Resolution.HeightHalf - (int)camera.Y, 0);
        }

        /// <summary>
        /// The map and its entities under the camera, then the HUD, conversation, panels and the layers of the UI.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch)
        {
            if (CurrentMap == null)
            {
                return;
            }
            // Content is loaded on first draw when it was never loaded or was unloaded.
            if (pixel == null)
            {
                // a map manager made anew for the next chapter
                LoadContent();
            }
            // Clears the screen with the caller's batch, then restarts it under the camera
            // transform for the world.
            DrawRectangle(spriteBatch, new Rectangle(0, 0, Resolution.Width, Resolution.Height), Color.Black);
            spriteBatch.End();
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, null, null, null, CameraTransform());
            if (DrawMap)
            {
                DrawWorld(spriteBatch);
            }
            spriteBatch.End();
            // The render target is created once per map, at screen size.
            if (CurrentMap.mainSceneRenderTarget == null)
            {
                // the main scene render target is created once the map has been drawn
                CurrentMap.mainSceneRenderTarget = new RenderTarget2D(GameBase.ptr.GraphicsDevice, Resolution.Width, Resolution.Height);
            }
            // The batch is begun again in screen space for the HUD and UI layers.
            GameBase.ptr.SpriteBatchBegin();
            // The HUD is hidden while the map is not drawn or the chapter is completed.
            if (DrawMap && state != State.ChapterCompleted)
            {
                DrawHud(spriteBatch);
            }
            Container[(int)GameScreenLayer.UIText].Draw(spriteBatch);
            Container[(int)UiManager.ZOrder.Hud].Draw(spriteBatch);
            Container[(int)UiManager.ZOrder.ShadowHud].Draw(spriteBatch);
            Container[(int)EntityManagerContainer.EntityManagerType.Screen].Draw(spriteBatch);
            Container[(int)EntityManagerContainer.EntityManagerType.ScreenHud].Draw(spriteBatch);
            Container[(int)UiManager.ZOrder.Overlay].Draw(spriteBatch);
        }

        void DrawWorld(SpriteBatch spriteBatch)
        {
            int size = Map.MapTileSize;
            for (int y = 0; y < CurrentMap.NumTilesY; y++)
            {
                for (int x = 0; x < CurrentMap.NumTilesX; x++)
                {
                    Point tile = new Point(x, y);
                    // Walls dark, floor light; exit tiles and prompted tiles take their own
                    // colours.
                    Color color = CurrentMap.IsWall(tile) ? new Color(70, 70, 80) : new Color(150, 150, 140);
                    if (Script != null && Script.ExitTiles.Contains(tile))
                    {
                        color = new Color(90, 160, 90);
                    }
                    else if (Script != null && Script.PromptEventAt(tile) != null)
                    {
                        color = new Color(190, 170, 90);
                    }
                    // One pixel smaller than the tile, leaving a grid line between tiles.
                    DrawRectangle(spriteBatch, new Rectangle(x * size, y * size, size - 1, size - 1), color);
                }
            }
            // Lists from objects up to entities draw in that order, then effects on top.
            for (int i = LayerObjects; i <= (int)EntityManagerType.ENTITIES; i++)
            {
                Container[i].Draw(spriteBatch);
            }
            Container[LayerEffects].Draw(spriteBatch);
            SpriteFont font = Font(FontType.fontVerySmall);
            for (int i = (int)EntityManagerType.DOOR; i <= (int)EntityManagerType.ENTITIES; i++)
            {
                foreach (Entity entity in Container[i])
                {
                    // Names float one tile above their entities; the player's is never shown.
                    if (!string.IsNullOrEmpty(entity.Description) && entity.State.CanDraw && !entity.IsPlayer())
                    {
                        Vector2 textSize = font.MeasureString(entity.Description);
                        spriteBatch.DrawString(font, entity.Description, entity.Position - new Vector2(textSize.X / 2, size), Color.White);
                    }
                }
            }
            if (tracerTime > 0)
            {
                Vector2 line = tracerTo - tracerFrom;
                // The 1-pixel texture is rotated to the line's angle and stretched to its length,
                // 2 units thick.
                spriteBatch.Draw(pixel, tracerFrom, null, Color.Yellow, (float)Math.Atan2(line.Y, line.X), Vector2.Zero, new Vector2(line.Length(), 2), SpriteEffects.None, 0);
            }
            if (Player.ItemCarrierComponentLookup.ContainsKey("item_laser_sight") && Player.IsWeaponUser() && !IsMelee(Player.WeaponsComponentLookup.CurrentVariant))
            {
                // the laser spot, where the shot would land
                float range = RangeOf(Player.WeaponsComponentLookup.CurrentVariant);
                Entity hit;
                // Uses the same aim assist and shot test as Fire, so the spot marks where a shot
                // would stop.
                Vector2 spot = ShotEnd(Player, AimDirection(Player, range), range, out hit);
                DrawRectangle(spriteBatch, new Rectangle((int)spot.X - 2, (int)spot.Y - 2, 5, 5), Color.Red);
            }
            if (CurrentMap.LightMaskActive && CurrentMap.Darkness > 0)
            {
                // darkness everywhere but a circle of light round the player
                float alpha = CurrentMap.Darkness * 0.9f;
                // The light radius is 192 with the flashlight and 96 without; at darkness 1 the
                // black is 0.9 opaque.
                int radius = Player.ItemCarrierComponentLookup.ContainsKey("item_flashlight") ? 192 : 96;
                Rectangle light = new Rectangle((int)Player.Position.X - radius, (int)Player.Position.Y - radius, radius * 2, radius * 2);
                spriteBatch.Draw(lightTexture, light, Color.White * alpha);
                // The dark area extends one screen beyond the map on each side, so panning near
                // edges stays covered.
                Rectangle all = new Rectangle(-Resolution.Width, -Resolution.Height, CurrentMap.NumTilesX * size + Resolution.Width * 2, CurrentMap.NumTilesY * size + Resolution.Height * 2);
                // Four strips above, below, left and right of the light square cover the rest; the
                // light texture covers the square itself.
                DrawRectangle(spriteBatch, new Rectangle(all.Left, all.Top, all.Width, light.Top - all.Top), Color.Black * alpha);
                DrawRectangle(spriteBatch, new Rectangle(all.Left, light.Bottom, all.Width, all.Bottom - light.Bottom), Color.Black * alpha);
                DrawRectangle(spriteBatch, new Rectangle(all.Left, light.Top, light.Left - all.Left, light.Height), Color.Black * alpha);
                DrawRectangle(spriteBatch, new Rectangle(light.Right, light.Top, all.Right - light.Right, light.Height), Color.Black * alpha);
            }
        }

        void DrawHud(SpriteBatch spriteBatch)
        {
            SpriteFont font = Font(FontType.Hud);
            SpriteFont small = Font(FontType.fontVerySmall);
            int x = Resolution.SafeAreaXOffset;
            int y = Resolution.SafeAreaYOffset;
            if (Script != null)
            {
                // A black copy 2 pixels down-right gives the title a shadow.
                spriteBatch.DrawString(font, Script.MissionTextTitle, new Vector2(x + 2, y + 2), Color.Black);
                spriteBatch.DrawString(font, Script.MissionTextTitle, new Vector2(x, y), Color.White);
            }

            // health and weapon
            AwarenessComponent awareness = Player.AwarenessComponentLookup;
            int bottom = Resolution.Height - Resolution.SafeAreaYOffset - 40;
            DrawRectangle(spriteBatch, new Rectangle(x, bottom, 200, 16), Color.Black * 0.6f);
            // Bar width scales to 200 pixels with integer division: 50 of 100 hit points gives
            // 100.
            DrawRectangle(spriteBatch, new Rectangle(x, bottom, 200 * Math.Max(0, awareness.HitPoints) / awareness.MaxHitPoints, 16), Color.Red);
            spriteBatch.DrawString(small, "HEALTH " + Math.Max(0, awareness.HitPoints), new Vector2(x + 4, bottom), Color.White);
            if (Player.IsWeaponUser())
            {
                WeaponsComponent weapons = Player.WeaponsComponentLookup;
                VariantContainer weapon = weapons.CurrentVariant;
                // The weapon name shows yellow while the panel highlight lasts.
                Color color = weaponPanel.highlightRemaining > 0 ? Color.Yellow : Color.White;
                DrawIcon(spriteBatch, weapon.Values["Icon"], new Rectangle(x + 210, bottom - 8, 32, 32));
                spriteBatch.DrawString(font, weapon.GetString(VariantCommonNames.name) + (IsMelee(weapon) ? string.Empty : "  " + weapons.Ammo), new Vector2(x + 250, bottom - 4), color);
            }
            if (ShowMiniMap)
            {
                DrawMiniMap(spriteBatch);
            }

            // what A would do
            string prompt = null;
            // A prompted tile event's own text beats an entity prompt.
            MapEventManager.TileEvent tileEvent = Script == null ? null : Script.PromptEventAt(Player.PositionTile);
            if (tileEvent != null)
            {
                prompt = tileEvent.Prompt;
            }
            else if (Script != null && AcceptGameInput())
            {
                Entity target = InteractionTarget();
                if (target != null)
                {
                    // The prompt follows the same order as Interact: talk, orders, door state, or
                    // else examine.
                    prompt = Script.CanConverse(target) ? "TALK" : Script.CanTakeOrders(target) ? (target.AIOrder == AIOrder.Wait ? "FOLLOW ME" : "WAIT HERE") : target.IsDoorClosed() ? (Script.IsLocked(target) ? "LOCKED" : "OPEN") : "EXAMINE";
                    if (!string.IsNullOrEmpty(target.Description))
                    {
                        prompt += " " + target.Description;
                    }
                }
            }
            // Shown only while play input is accepted, so it hides during panels, conversations
            // and pans.
            if (prompt != null && AcceptGameInput())
            {
                string text = "[A] " + prompt;
                Vector2 textSize = font.MeasureString(text);
                spriteBatch.DrawString(font, text, new Vector2(Resolution.WidthHalf - textSize.X / 2, Resolution.HeightHalf + 60), Color.Yellow);
            }

            // item notices
            int noticeY = y;
            // Notices stack down the top right, 40 pixels apart.
            foreach (Notice notice in Notices)
            {
                Vector2 textSize = font.MeasureString(notice.Text);
                int left = Resolution.Width - Resolution.SafeAreaXOffset - (int)textSize.X - 40;
                DrawRectangle(spriteBatch, new Rectangle(left - 4, noticeY - 2, (int)textSize.X + 48, 36), Color.Black * 0.6f);
                DrawIcon(spriteBatch, notice.Icon, new Rectangle(left, noticeY, 32, 32));
                spriteBatch.DrawString(font, notice.Text, new Vector2(left + 40, noticeY + 4), Color.White);
                noticeY += 40;
            }

            // portraits of the NPCs with the player
            int portraitY = Resolution.HeightHalf - 60;
            // Portraits stack down the right side, 72 pixels apart, named by description or name.
            foreach (Entity entity in PortraitManager.Entities)
            {
                string portrait = entity.AwarenessComponentLookup.PortraitTextureName ?? "hud_portrait_player";
                int left = Resolution.Width - Resolution.SafeAreaXOffset - 48;
                DrawIcon(spriteBatch, portrait, new Rectangle(left, portraitY, 48, 48));
                string name = entity.Description ?? entity.Name;
                spriteBatch.DrawString(small, name, new Vector2(left + 48 - small.MeasureString(name).X, portraitY + 50), Color.White);
                portraitY += 72;
            }

            if (Conversation.IsRunning && Conversation.CurrentLine != null)
            {
                DrawConversation(spriteBatch, Conversation.CurrentLine);
            }
            // Only the top panel is drawn, matching the one that takes input.
            if (Panels.Count > 0)
            {
                DrawPanel(spriteBatch, Panels[Panels.Count - 1]);
            }
            // Game over dims the screen over everything above.
            if (state == State.GameOver)
            {
                DrawRectangle(spriteBatch, new Rectangle(0, 0, Resolution.Width, Resolution.Height), Color.Black * 0.6f);
                DrawCentred(spriteBatch, Font(FontType.Big), "GAME OVER", Resolution.HeightHalf - 80, Color.Red);
                DrawCentred(spriteBatch, font, failMessage, Resolution.HeightHalf, Color.White);
                DrawCentred(spriteBatch, font, "[A] MAIN MENU", Resolution.HeightHalf + 60, Color.Yellow);
            }
        }

        /// <summary>
        /// The map's walls and floor, small, in the bottom right corner, with the player on it.
        /// </summary>
        void DrawMiniMap(SpriteBatch spriteBatch)
        {
            // Scale fits the map in 240 by 160 pixels and is at least 1: a 40 by 20 map gives
            // min(6, 8) = 6.
            int scale = Math.Max(1, Math.Min(240 / CurrentMap.NumTilesX, 160 / CurrentMap.NumTilesY));
            Point corner = new Point(Resolution.Width - Resolution.SafeAreaXOffset - CurrentMap.NumTilesX * scale, Resolution.Height - Resolution.SafeAreaYOffset - CurrentMap.NumTilesY * scale);
            DrawRectangle(spriteBatch, new Rectangle(corner.X - 2, corner.Y - 2, CurrentMap.NumTilesX * scale + 4, CurrentMap.NumTilesY * scale + 4), Color.Black * 0.7f);
            for (int y = 0; y < CurrentMap.NumTilesY; y++)
            {
                for (int x = 0; x < CurrentMap.NumTilesX; x++)
                {
                    if (!CurrentMap.IsWall(new Point(x, y)))
                    {
                        DrawRectangle(spriteBatch, new Rectangle(corner.X + x * scale, corner.Y + y * scale, scale, scale), Color.Gray);
                    }
                }
            }
            Point tile = Player.PositionTile;
            // The player's tile is a red square one pixel larger on each side.
            DrawRectangle(spriteBatch, new Rectangle(corner.X + tile.X * scale - 1, corner.Y + tile.Y * scale - 1, scale + 2, scale + 2), Color.Red);
        }

        void DrawCentred(SpriteBatch spriteBatch, SpriteFont font, string text, int y, Color color)
        {
            Vector2 size = font.MeasureString(text);
            spriteBatch.DrawString(font, text, new Vector2(Resolution.WidthHalf - size.X / 2, y), color);
        }

        void DrawConversation(SpriteBatch spriteBatch, Conversation.Line line)
        {
            SpriteFont font = Font(FontType.Hud);
            Rectangle box = new Rectangle(Resolution.SafeAreaXOffset, Resolution.Height - 230, Resolution.Width - Resolution.SafeAreaXOffset * 2, 150);
            DrawRectangle(spriteBatch, box, Color.Black * 0.8f);
            string speaker = line.Speaker == null ? string.Empty : (line.Speaker.Description ?? line.Speaker.Name);
            spriteBatch.DrawString(font, speaker, new Vector2(box.X + 12, box.Y + 8), Color.Orange);
            spriteBatch.DrawString(font, StringHelper.Wrap(line.Text, 90), new Vector2(box.X + 12, box.Y + 40), Color.White);
            // Without options the buttons are next and skip; otherwise A shows option 1, and B
            // shows option 2 or skip.
            string buttons = line.OnOption1 == null ? "[A] NEXT   [B] SKIP" : "[A] " + line.Option1Text + (line.OnOption2 == null ? "   [B] SKIP" : "   [B] " + line.Option2Text);
            Vector2 size = font.MeasureString(buttons);
            spriteBatch.DrawString(font, buttons, new Vector2(box.Right - size.X - 12, box.Bottom - size.Y - 8), Color.Yellow);
        }

        void DrawPanel(SpriteBatch spriteBatch, Panel panel)
        {
            SpriteFont font = Font(FontType.Hud);
            Rectangle box = new Rectangle(Resolution.WidthHalf - 360, Resolution.HeightHalf - 220, 720, 440);
            DrawRectangle(spriteBatch, box, new Color(20, 30, 40) * 0.95f);
            // A non-TV panel's texture is a faint background behind its text.
            if (!string.IsNullOrEmpty(panel.Texture) && panel.Kind != "TV")
            {
                // a help or information panel's own picture, behind its text
                spriteBatch.Draw(GameBase.ptr.TextureManager.Get(panel.Texture, new Point(box.Width, box.Height), Color.Gray), box, Color.White * 0.3f);
            }
            spriteBatch.DrawString(font, panel.Kind, new Vector2(box.X + 16, box.Y + 12), Color.Orange);
            int textY = box.Y + 48;
            string title = panel.Page < panel.Titles.Count ? panel.Titles[panel.Page] : string.Empty;
            if (!string.IsNullOrEmpty(title))
            {
                // A title starting with "textures/" is drawn as a 100 by 100 picture instead of
                // text.
                if (title.StartsWith("textures/"))
                {
                    spriteBatch.Draw(GameBase.ptr.TextureManager.Get(title, new Point(100, 100), Color.Gray), new Rectangle(box.X + 16, textY, 100, 100), Color.White);
                    textY += 110;
                }
                else
                {
                    spriteBatch.DrawString(font, title, new Vector2(box.X + 16, textY), Color.White);
                    textY += 32;
                }
            }
            if (!string.IsNullOrEmpty(panel.Texture) && panel.Kind == "TV")
            {
                spriteBatch.Draw(GameBase.ptr.TextureManager.Get(panel.Texture, new Point(480, 270), Color.Gray), new Rectangle(box.X + 200, textY, 320, 180), Color.White);
                textY += 190;
            }
            string page = panel.Page < panel.Pages.Count ? panel.Pages[panel.Page] : string.Empty;
            spriteBatch.DrawString(font, StringHelper.Wrap(page, 60), new Vector2(box.X + 16, textY), Color.White);
            string buttons;
            if (panel.IsKeypad)
            {
                // The entry is padded with underscores: "12" shows as "12__".
                string code = panel.Entered.PadRight(4, '_');
                DrawCentred(spriteBatch, Font(FontType.Big), code, box.Y + 200, Color.LightGreen);
                DrawCentred(spriteBatch, font, panel.Message, box.Y + 280, Color.Red);
                buttons = "0-9 DIGITS   [A] ENTER   [B] CANCEL";
            }
            else
            {
                // On page 0 of 3 the label reads "[A] NEXT (1/3)"; on the last page A closes.
                buttons = (panel.Page + 1 < panel.Pages.Count ? "[A] NEXT (" + (panel.Page + 1) + "/" + panel.Pages.Count + ")" : "[A] CLOSE") + "   [B] CLOSE";
            }
            Vector2 size = font.MeasureString(buttons);
            spriteBatch.DrawString(font, buttons, new Vector2(box.Right - size.X - 16, box.Bottom - size.Y - 12), Color.Yellow);
        }

        #endregion
    }
}
