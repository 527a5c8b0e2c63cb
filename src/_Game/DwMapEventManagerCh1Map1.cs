/*
 * Scripts the opening prison map: the player stays hidden until a timed wake-up, and then the map
 * runs a guard escort, a choice about opening the cells, a key and a keycard pickup, a keypad door
 * and the exit. The constructor looks up named entities, sets their flags and registers tile
 * events. After that, the engine drives progress through the overrides for tile changes,
 * interactions, doors, the keypad, conversations, kills and the per-frame Update. Progress lives
 * in private fields: the conversation flags select which guard dialogue runs, two single-tile
 * lists track the guard's walk, and entity fields are set to null once their event is used so the
 * same branch cannot match again. One random passcode is shared by the keycard description, the
 * guard's dialogue and the keypad panel.
 */
using Microsoft.Xna.Framework;
using _Core;
using System;
using System.Collections.Generic;

namespace _Game
{
	public class DwMapEventManagerCh1Map1 : MapEventManager
	{
        /// <summary>
        /// Item key for the solitary confinement key, used both to add it on pickup and to remove
        /// it when that door opens.
        /// </summary>
        private const string Ch1Map1_key_1 = "Ch1Map1_key_1";
        private const string examineCorpseEventName = "examine_corpse";
        private const string EventNameVo = "EventNameVo";
        /// <summary>
        /// Entities looked up by key in the constructor. Several are set to null after their
        /// one-time event, so later equality checks against them no longer match.
        /// </summary>
        private Entity entityZombieCorpseWithFirstKey;
        private Entity entityGuard;
        private Entity entityDoorToSolitaryConfinement;
        private Entity entityWithKeyToExitMapTiles;
        private Entity entityDoorUnlockedByGuard;
        private Entity entityDoorKeypad;
        private Entity entityBedDw1;
        private Entity entityDoorDw1Cell;
        private Entity entityDoorExamineHelp;
        /// <summary>
        /// Holds the one tile the guard walks to before unlocking his door. It is emptied when he
        /// arrives, which moves OnChangeTile on to the second leg.
        /// </summary>
        private List<Point> guardUnlockDoor = new List<Point>();
        /// <summary>
        /// The guard's final tile. Once it is emptied on arrival, neither guard branch in
        /// OnChangeTile runs again.
        /// </summary>
        private List<Point> guardOpenCells = new List<Point>();
        /// <summary>
        /// Set when the first conversation starts, not when it ends, so every later talk with the
        /// guard goes past the opening dialogue.
        /// </summary>
        private bool conversationGuardFinished_1;
        private bool conversationGuardFinished_2;
        private bool conversationGuardFinished_3;
        private bool conversationGuardFinished_4;
        /// <summary>
        /// Set on picking up the keycard and cleared after the final conversation. The keycard
        /// conversation runs only while it is true.
        /// </summary>
        private bool canHaveConversationGuard_4;
        /// <summary>
        /// Three countdowns in milliseconds, all starting together and reduced only outside
        /// cutscenes. The siren, waking up and the cell door opening therefore happen about 2, 4
        /// and 6 seconds in, each once.
        /// </summary>
        private int timeUntilSiren = 2000;
        private int timeUntilGetOutOfBed = 4000;
        private int timeUntilOpenDw1Cell = 6000;
        /// <summary>
        /// True while enemies remain after the cells are opened. MusicName reads it, and
        /// OnKilledEntity clears it when the last enemy dies.
        /// </summary>
        private bool playCombatMusic;
        /// <summary>
        /// Replaced in the constructor by a random passcode, which then feeds the keycard
        /// description, the guard's lines and the keypad check.
        /// </summary>
        private int passCode = 9999;

        public DwMapEventManagerCh1Map1(Map _map, Chapter _chapter) : base(_map, _chapter)
		{
            // The player starts hidden, frozen and transparent. Update re-enables the player and
            // fades them in when timeUntilGetOutOfBed runs out.
            player.State.canDraw(false);
            player.State.canUpdate(false);
            player.Alpha = 0;

            passCode = UIKeyPadPanel.GetRandomPasscode();

            // Single target tiles for the guard's two walking legs, used in order by OnChangeTile.
            guardUnlockDoor.Add(Temp.Point(5, 6));
            guardOpenCells.Add(Temp.Point(2, 6));

            List<Point> eventTiles = new List<Point>();

			eventTiles.Clear();
            eventTiles.Add(Temp.Point( 9, 17));
            eventTiles.Add(Temp.Point( 10, 17));
			AddEventOnEnteredTile("computer1", "USE COMPUTER", new EventHandler(OnUseComputer1), eventTiles);

			eventTiles.Clear();
            eventTiles.Add(Temp.Point( 26, 17));
            eventTiles.Add(Temp.Point( 26, 18));
            eventTiles.Add(Temp.Point(2, 6));
            AddEventOnEnteredTile("computer2", "USE COMPUTER", new EventHandler(OnUseComputer2), eventTiles);

            eventTiles.Clear();
            eventTiles.Add(Temp.Point(18, 25));
            // The corpse message appears once, because OnExamineCorpse removes this event by the
            // same name.
            AddEventOnEnteredTile(examineCorpseEventName, "EXAMINE", new EventHandler(OnExamineCorpse), eventTiles);

            // Three adjacent tiles along row 1 form the map exit.
            exitTiles.Add(Temp.Point(25,1));
            exitTiles.Add(Temp.Point( 26, 1));
            exitTiles.Add(Temp.Point( 27, 1));

            RemoveEntityFromInteractionManager(GameBase.ptr.EntityManagerContainer.FromKey("corpse_examine"));

            entityZombieCorpseWithFirstKey = GameBase.ptr.EntityManagerContainer.FromKey("entityZombieCorpseWithFirstKey");
            entityZombieCorpseWithFirstKey.Flags.Set(EntityFlag.ALLOW_INTERACTION, true);

            entityGuard = GameBase.ptr.EntityManagerContainer.FromKey("Guard");
            entityGuard.Flags.Set(EntityFlag.DO_NOT_RESPAWN, true);
            entityGuard.Flags.Set(EntityFlag.IGNORE_PLAYER, true);
            entityGuard.Flags.Set(EntityFlag.MUTE_AUDIO, false);
            entityGuard.Flags.Set(EntityFlag.CAN_CONVERSE, true);
            entityGuard.Description = "PRISON GUARD";

            entityBedDw1 = GameBase.ptr.EntityManagerContainer.FromKey("entityBedDw1");

            entityDoorToSolitaryConfinement = GameBase.ptr.EntityManagerContainer.FromKey("DoorToSolitaryConfinement");
            // These door flags start false here. They are switched to true when the matching item
            // or code is obtained: the solitary door on picking up its key, and the keypad door on
            // a correct code.
            entityDoorToSolitaryConfinement.Flags.Set(EntityFlag.DO_TILE_BLOCKING, false);
            entityDoorToSolitaryConfinement.Description = "HOLDING CELLS";

            entityDoorDw1Cell = GameBase.ptr.EntityManagerContainer.FromKey("entityDoorDw1Cell");
            entityDoorDw1Cell.Flags.Set(EntityFlag.DO_TILE_BLOCKING, false);

            entityDoorExamineHelp = GameBase.ptr.EntityManagerContainer.FromKey("entityDoorExamineHelp");

            entityWithKeyToExitMapTiles = GameBase.ptr.EntityManagerContainer.FromKey("GuardCorpseWithKeyToexitMapTiles");
            entityWithKeyToExitMapTiles.Flags.Set(EntityFlag.ALLOW_INTERACTION, true);

            entityDoorUnlockedByGuard = GameBase.ptr.EntityManagerContainer.FromKey("DoorUnlockedByGuard");
            entityDoorUnlockedByGuard.Flags.Set(EntityFlag.DO_TILE_BLOCKING, false);

            entityDoorKeypad = GameBase.ptr.EntityManagerContainer.FromKey("DoorKeyPad");
            entityDoorKeypad.Flags.Set(EntityFlag.DO_TILE_BLOCKING, false);
            entityDoorKeypad.Flags.Set(EntityFlag.SHOW_INTERACTION_SYMBOL, true);

            // Every barred cell door, matched by name prefix, starts non-blocking. OnOpenCells
            // later opens the same set using the same prefix.
            foreach (Entity entity in GameBase.ptr.EntityManagerContainer[(int)EntityManagerType.DOOR])
            {
                if (entity.Name.StartsWith("door_bars_"))
                {
                    entity.Flags.Set(EntityFlag.DO_TILE_BLOCKING, false);
                }
            }

            // Stealth is enabled except in tutorial mode.
            mapManager.EnableStealth = !GameBase.ptr.Tutorial;

            missionTextTitle = "Find out what's going on";
            missionTextInventory = missionTextTitle;

            eventTiles.Clear();
            // Collects the tiles of the rectangle between (21, 20) and (21, 22), a one-tile-wide
            // strip, for a voice-line event that uses the overload without a prompt label.
            map.MapTilesFromRectangle(Temp.Point(21, 20), Temp.Point(21, 22), eventTiles);
            AddEventOnEnteredTile(EventNameVo, new EventHandler(OnPlayVo), eventTiles);
        }

        public override bool OnChangeTile(Entity entity)
        {
            // If the base handler reports the tile change as handled, the guard checks are
            // skipped.
            if (base.OnChangeTile(entity))
            {
                return true;
            }

            // check for guard unlock door
            if (entity.IsPlayer() && entityGuard.IsAlive() && conversationGuardFinished_1 && guardUnlockDoor.Count > 0)
            {
                if (guardUnlockDoor.Contains(entityGuard.PositionTile))
                {
                    // Clearing the list marks this leg as done, so the door is opened once.
                    guardUnlockDoor.Clear();
                    map.OpenDoor(entityDoorUnlockedByGuard, entityGuard);
                    entityDoorUnlockedByGuard = null;
                    // Sends the guard on to his second tile.
                    entityGuard.PositionToMoveTo = map.MapToWorld(guardOpenCells[0]);
                }
            }
            else if (entity.IsPlayer() && entityGuard.IsAlive() && conversationGuardFinished_1 && guardOpenCells.Count > 0)
            {
                if (guardOpenCells.Contains(entityGuard.PositionTile))
                {
                    guardOpenCells.Clear();

                    // guard has reached final destination
                    entityGuard.PositionToMoveTo = Vector2.Zero;
                    entityGuard.StopMoving();
                    entityGuard.Flags.Set(EntityFlag.IGNORE_PLAYER, true);
                    entityGuard.Flags.Set(EntityFlag.FOLLOW_PATH, false);
                }
            }

            // False tells the caller that this manager did not consume the tile change.
            return false;
        }

        public override void OnInteract(Entity entity)
        {
			// Each pickup field is nulled straight away, so a repeat interaction with that entity
			// falls through to base.OnInteract instead of granting the item again.
			if (entity == entityZombieCorpseWithFirstKey)
            {
                entityZombieCorpseWithFirstKey = null;
                // The solitary confinement door becomes tile-blocking once the key is held;
                // OnOpenDoor later takes the key away.
                entityDoorToSolitaryConfinement.Flags.Set(EntityFlag.DO_TILE_BLOCKING, true);
                string keyName = "Key to solitary confinement block";
				player.ItemCarrierComponentLookup.Add(Ch1Map1_key_1, "Key", keyName, "ui_icon_key");
				mapManager.OnPlayerReceivedKey(keyName);
                RemoveEntityFromInteractionManager(entity);

                mapManager.AddHelpPanel("textures/panels/ui_blank_panel_large", string.Empty, StringHelper.Wrap("Press Y to check your inventory. This includes information about your current objective along with any weapons, items and money you may be carrying. Some items (eg. flashlight) can only be activated through the inventory.", 35));
            }
            else if (entity == entityWithKeyToExitMapTiles)
            {
                entityWithKeyToExitMapTiles = null;
                // The passcode is written into the item description so the player can read it in
                // the inventory.
                string desc = "Keycard (door code : " + passCode.ToString() + ")";
                string textureName = "ui_icon_keycard";
                player.ItemCarrierComponentLookup.Add("Ch1Map1_keycard", "Keycard", desc, textureName);
                mapManager.OnPlayerReceivedItem(textureName, desc);
                // Picking up the keycard unlocks the guard's final conversation and makes him
                // ignore the player again.
                entityGuard.Flags.Set(EntityFlag.IGNORE_PLAYER, true);
                canHaveConversationGuard_4 = true;
                RemoveEntityFromInteractionManager(entity);
            }
            else
            {
                base.OnInteract(entity);
            }
        }

        public override void OnOpenKeyPad(Entity entity)
        {
            // Only the keypad door opens a panel, and only until OnUseKeyPadSuccess nulls the
            // field. The panel gets the passcode and a success handler, with null for the other
            // handler.
            if (entity == entityDoorKeypad)
            {
                mapManager.AddKeyPadPanel(passCode, new EventHandler(OnUseKeyPadSuccess), null);
            }
        }

        public override void OnOpenDoor(Entity entity)
        {
            // Opening the solitary door uses up its key. The field is nulled, so this happens
            // once.
            if (entityDoorToSolitaryConfinement == entity)
            {
                player.ItemCarrierComponentLookup.Remove(Ch1Map1_key_1);
                entityDoorToSolitaryConfinement = null;
            }
            // The help panel appears only the first time this door opens.
            if (entityDoorExamineHelp == entity)
            {
                entityDoorExamineHelp = null;
                mapManager.AddHelpPanel("textures/panels/ui_blank_panel_medium", string.Empty, "Computers and televisions\ncan be examined for\ninformation...");
            }
        }

        public override void OnStartConversation(Entity entity)
        {
            // Chooses one dialogue by checking the progress flags in order: the opening talk, the
            // cell offer, the repeated cell offer, the keycard passcode, the passcode reminder,
            // and otherwise a keycard hint. For example, after the cells are opened but before the
            // keycard is found, canHaveConversationGuard_4 and conversationGuardFinished_4 are
            // both false, so the hint runs.
            if (conversationGuardFinished_1 == false)
            {
                portraitManager.Add(entityGuard);
                conversation.Clear();
                conversation.Add(entityGuard, "Thank god, you haven't turned! I was taking a chance when I unlocked your cell.");
                conversation.Add(player, "Thanks for doing that, but what's going on?");
                conversation.Add(entityGuard, "I'm not sure. A while ago things started going crazy around here. People started acting strange...");
                conversation.Add(entityGuard, "before I knew what was going on people were attacking each other.");
                conversation.Add(entityGuard, "I managed to escape into here, but some of my colleagues weren't so lucky...");
                conversation.Add(player, "I need to get out of here.");
                conversation.Add(entityGuard, "Ok, It's every man for himself now. I can let you out of this block into the main prison.");
                conversation.Add(entityGuard, "Only I can unlock the door, so you better make sure I stay alive!");
                // Choosing NEXT on this line calls OnGiveGunToPlayer, which hands over the pistol
                // and advances the text.
                conversation.Add(player, "Do you have a weapon? It's dangerous around here.", "NEXT", new EventHandler(OnGiveGunToPlayer));
                conversation.Add(entityGuard, "Sure, take this.");
                conversation.Add(entityGuard, "Now follow me!");
                // Finishing calls OnSpokenToGuard1. Skipping calls OnSkippedGuardConversation,
                // which also gives the gun, so the player is armed either way.
                conversation.Start(entityGuard, new EventHandler(OnSpokenToGuard1), new EventHandler(OnSkippedGuardConversation));
                conversationGuardFinished_1 = true;
            }
            else if (!conversationGuardFinished_2)
            {
                conversation.Clear();
                conversation.Add(entityGuard, "You will need a keycard to open the door to the main prison.");
                conversation.Add(entityGuard, "Maybe one of the dead guards in the cells will have it on them, but they're locked in with the zombies.");
                conversation.Add(entityGuard, "The keycard will have the code you require to open the door to the main prison level.");
                // This extra advice appears only while enemies remain.
                if (GameBase.ptr.EntityManagerContainer[(int)EntityManagerType.ENEMY].Count > 0)
                {
                    conversation.Add(entityGuard, "You may want to take care of the zombies by shooting them through the cell bars before I open the cells.");
                }
                conversation.Add(entityGuard, "When do you want me to open the cells?", "Open them now", new EventHandler(OnOpenCells), "Open them later", new EventHandler(OnDeclineOpenCells));
                // Skipping this conversation runs OnOpenCells, so a skip counts as choosing to
                // open the cells.
                conversation.Start(entityGuard, null, new EventHandler(OnOpenCells));
                conversationGuardFinished_2 = true;
            }
            else if (!conversationGuardFinished_3)
            {
                // This offer repeats until OnOpenCells sets conversationGuardFinished_3. Skipping
                // it here counts as declining.
                entityGuard.Flags.Set(EntityFlag.CAN_CONVERSE, true);
                conversation.Clear();
                conversation.Add(entityGuard, "Do you want me to open the cells now?", "Yes", new EventHandler(OnOpenCells), "No", new EventHandler(OnDeclineOpenCells));
                conversation.Start(entityGuard, null, new EventHandler(OnDeclineOpenCells));
            }
            else if (canHaveConversationGuard_4 && !conversationGuardFinished_4)
            {
                // Both finishing and skipping call OnSpokenToGuardFinalConversation, which moves
                // the guard on to the short reminder.
                portraitManager.Remove(entityGuard);
                conversation.Clear();
                conversation.Add(entityGuard, "Looking at the keycard, the passcode you'll need is " + passCode.ToString());
                conversation.Add(entityGuard, "If you need reminding of the 4 digit code, check your inventory.");
                conversation.Add(entityGuard, "I'm going to stay here. If you find any more survivors, send them back.");
                conversation.Start(entityGuard, new EventHandler(OnSpokenToGuardFinalConversation),new EventHandler(OnSpokenToGuardFinalConversation));
            }
            else if (conversationGuardFinished_4)
            {
                conversation.Clear();
                conversation.Add(entityGuard, "Ok, the passcode you'll need is " + passCode.ToString());
                conversation.Add(entityGuard, "I'm going to stay here. If you find any more survivors, send them back.");
                conversation.Start(entityGuard);
            }
            else
            {
                conversation.Clear();
                conversation.Add(entityGuard, "Maybe one of the dead guards in the cells will have a keycard on them.");
                conversation.Start(entityGuard);
            }

            // The base handler runs after the dialogue has been set up and started.
            base.OnStartConversation(entity);
        }

        public override void OnKilledEntity(Entity entity)
        {
            // Ends combat when an enemy dies and the enemy manager is empty. This happens once,
            // because the flag is cleared, and it switches the objective to the keycard.
            if (playCombatMusic && entity.IsEnemy() && GameBase.ptr.EntityManagerContainer[(int)EntityManagerType.ENEMY].Count == 0)
            {
                playCombatMusic = false;
                missionTextTitle = "Find the keycard and exit by the stairs";
                missionTextInventory = missionTextTitle;
            }
            // The guard's death fails the objective.
            if (entityGuard == entity)
            {
                GameBase.ptr.MapManager.OnFailedObjective("Guard has died!", entityGuard.Position);
            }
            base.OnKilledEntity(entity);
        }

        public override string MusicName()
        {
            // Combat music plays while playCombatMusic is set, and ambient music otherwise.
            return playCombatMusic ? "DordaVel_Combat" : "DordaVel_Ambient";
        }

        public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);

            // While no enemies remain, the guard is made able to talk every frame. This undoes the
            // CAN_CONVERSE false set by OnSpokenToGuard1 and OnOpenCells.
            if (entityGuard != null && GameBase.ptr.EntityManagerContainer[(int)EntityManagerType.ENEMY].Count == 0)
            {
                entityGuard.Flags.Set(EntityFlag.CAN_CONVERSE, true);
            }

            // The timers pause while a cutscene runs.
            if (!runningCutscene)
            {
                // Each timer is reduced only while it is positive, and its action fires on the
                // frame it reaches zero or below, so it fires once. With 16 ms frames, for
                // example, 2000 ms takes 125 frames to trigger the siren.
                if (timeUntilSiren > 0)
                {
                    timeUntilSiren -= GameBase.ptr.ElapsedGameTimeInMilliseconds;
                    if (timeUntilSiren <= 0)
                    {
                        GameBase.ptr.AudioManager.PlaySound("fire_alarm_with_fade_out");
                    }
                }

                if (timeUntilGetOutOfBed > 0)
                {
                    timeUntilGetOutOfBed -= GameBase.ptr.ElapsedGameTimeInMilliseconds;
                    if (timeUntilGetOutOfBed <= 0)
                    {
                        // The bed fades out while the player fades in over the same 500 ms, so the
                        // player seems to get up out of it.
                        int fadeInAndOutTime = 500;
                        entityBedDw1.FadeAndDie(fadeInAndOutTime);
                        player.State.canDraw(true);
                        player.State.canUpdate(true);
                        player.FadeIn(fadeInAndOutTime);
                        GameBase.ptr.AudioManager.PlayVoice("vo_player_Dw1_whats_going_on");
                    }
                }

                if (timeUntilOpenDw1Cell > 0)
                {
                    timeUntilOpenDw1Cell -= GameBase.ptr.ElapsedGameTimeInMilliseconds;
                    if (timeUntilOpenDw1Cell <= 0)
                    {
                        // The player's cell opens about two seconds after waking.
                        map.OpenDoor(entityDoorDw1Cell);
                    }
                }
            }
		}

        /// <summary>
        /// Records the end of the keycard conversation, so later talks give only the reminder.
        /// </summary>
        private void OnSpokenToGuardFinalConversation(object sender, EventArgs e)
        {
            conversationGuardFinished_4 = true;
            canHaveConversationGuard_4 = false;

            missionTextTitle = "Escape the solitary confinement wing";
            missionTextInventory = missionTextTitle;
        }

        /// <summary>
        /// Runs after the first conversation. It sends the guard toward his first tile, after which
        /// OnChangeTile follows him as the player moves. Talking stays disabled until Update finds
        /// no enemies.
        /// </summary>
        private void OnSpokenToGuard1(object sender, EventArgs e)
        {
            entityGuard.PositionToMoveTo = map.MapToWorld(guardUnlockDoor[0]);
            entityGuard.Flags.Set(EntityFlag.CAN_CONVERSE, false);
            entityGuard.Flags.Set(EntityFlag.IGNORE_PLAYER, false);

            mapManager.AddHelpPanel("textures/panels/ui_blank_panel_medium", string.Empty, "Right stick = aim\nRight trigger = fire\nShoulder buttons = change weapons\nX = reload\nY = inventory");

            missionTextTitle = "Protect the prison guard";
            missionTextInventory = missionTextTitle;
        }

        /// <summary>
        /// A skipped opening conversation still arms the player and starts the escort.
        /// </summary>
        private void OnSkippedGuardConversation(object sender, EventArgs e)
        {
            GiveGunToPlayer();
            OnSpokenToGuard1(null, EventArgs.Empty);
        }

        /// <summary>
        /// Hooked to the player's NEXT choice in the first conversation.
        /// </summary>
        private void OnGiveGunToPlayer(object sender, EventArgs e)
        {
            GiveGunToPlayer();
            conversation.NextText();
        }

        private void GiveGunToPlayer()
        {
            string weaponName = "weapon_pistol";

            // Grants the pistol and 50 ammo only if the player is not a weapon user or lacks the
            // pistol, so the NEXT choice followed by a skip does not give it twice.
            if (!player.IsWeaponUser() || !player.WeaponsComponentLookup.HasWeapon(weaponName))
            {
                mapManager.OnPlayerReceivedWeapon(weaponName);
                player.WeaponsComponentLookup.AddAmmo(50);
            }
        }

        /// <summary>
        /// Leaves conversationGuardFinished_3 false, so the next talk offers to open the cells
        /// again.
        /// </summary>
        private void OnDeclineOpenCells(object sender, EventArgs e)
        {
            entityGuard.Flags.Set(EntityFlag.CAN_CONVERSE, true);
            player.AwarenessComponentLookup.IsAware = true;
            entityGuard.AwarenessComponentLookup.IsAware = true;
            conversation.Clear();
            entityGuard.Flags.Set(EntityFlag.IGNORE_PLAYER, true);
        }

        public void OnOpenCells(object sender, EventArgs args)
		{
            // Opens every barred cell door by the same name prefix used in the constructor.
            foreach (Entity entity in GameBase.ptr.EntityManagerContainer[(int)EntityManagerType.DOOR])
            {
                if (entity.Name.StartsWith("door_bars_"))
                {
                    map.OpenDoor(entity);
                }
            }

            entityGuard.AwarenessComponentLookup.AttractingAwarenessTime = 4000;
            player.AwarenessComponentLookup.AttractingAwarenessTime = 4000;

            entityGuard.Flags.Set(EntityFlag.CAN_CONVERSE, false);
            conversationGuardFinished_3 = true;
            // Ends the running conversation, because this handler is called from within a dialogue
            // choice or a skip.
            conversation.OnFinish(null, EventArgs.Empty);

            missionTextTitle = "Kill all the zombies";
            missionTextInventory = missionTextTitle;

            GameBase.ptr.AudioManager.PlaySound("fire_alarm_with_fade_out");

            // Combat music starts only if enemies are still alive. Otherwise the objective goes
            // straight to the keycard, and OnKilledEntity covers the later switch.
            playCombatMusic = GameBase.ptr.EntityManagerContainer[(int)EntityManagerType.ENEMY].Count > 0;
            if (!playCombatMusic)
            {
                // every zombie was shot through the bars
                missionTextTitle = "Find the keycard and exit by the stairs";
                missionTextInventory = missionTextTitle;
            }
        }

        public void OnUseComputer1(object sender, EventArgs args)
        {
            // The notes are passed as a list of two pages, while OnUseComputer2 passes a single
            // text.
            List<string> notes = new List<string>();
            notes.Add("Psychiatrist case notes 1\n\nName : Kristina Denton\nDescription : Caucasian female, aged 28 years.\nJoint American/Ukrainian citizenship.\nCrime : homicide\nTrial verdict : death penalty by lethal injection");
            notes.Add("Summary\n\nMs Denton is a complex personality with borderline sociopathic tendencies and anger-management issues. With ongoing treatment for alcohol and gambling addiction, Ms Denton murdered her partner as she claimed he was assaulting her son (although this was not proven in court). Her son has since been placed in the custody of his biological father.");
            mapManager.AddComputerPanel(notes);
        }

        public void OnUseComputer2(object sender, EventArgs args)
        {
            mapManager.AddComputerPanel("Psychiatrist case notes 2\n\nName : Kristina Denton\n\nHer son has recently been admitted to the local state hospital with unknown injuries.\n\nDespite making repeated requests for visitation to see him this has been denied to Ms Denton for safety reasons.");
        }

        public void OnUseKeyPadSuccess(object sender, EventArgs args)
        {
            // Nulling the field at the end makes OnOpenKeyPad ignore this door from then on.
            mapManager.RemoveFloatingEntity();
            entityDoorKeypad.Flags.Set(EntityFlag.DO_TILE_BLOCKING, true);
            entityDoorKeypad.Flags.Set(EntityFlag.SHOW_INTERACTION_SYMBOL, false);
            entityDoorKeypad = null;
        }

        public void OnExamineCorpse(object sender, EventArgs args)
        {
            mapManager.AddDeadBodyPanel("This man is dead... what on earth is going on?");
            // The event is removed, so the message shows only once.
            RemoveEventOnEnteredTile(examineCorpseEventName);
        }

        public override void OnExitMapTiles(object sender, EventArgs args)
		{
			// The keycard is removed on leaving, so it is not carried into the next map.
			player.ItemCarrierComponentLookup.Remove("Ch1Map1_keycard");
            OnExitMap();
		}

        private void OnPlayVo(object sender, EventArgs args)
        {
            GameBase.ptr.AudioManager.PlayVoice("vo_player_Dw1_where_is_everyone");
        }

		public override void OnExitMap()
		{
            // Names the next map to load.
            Map.mapToLoad = "Ch1Map2";
		}
	}
}
