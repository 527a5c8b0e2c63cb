/*
 * Scripts a map where the player collects two keys and a keycard, opens a keypad door with a
 * random passcode, and guides a group of survivors to safety. The constructor binds tile events
 * and looks up door and item-holder entities by key; OnInteract then hands out items and switches
 * door flags, while OnOpenDoor and OnUseKeyPadSuccess consume them. Each used entity field is set
 * to null so it cannot match again. Survivors start out running away; talking to one sets them all
 * to follow and heal, and OnChangeTile walks them from an escape area to the player's start tile,
 * where they vanish and count toward achievements.
 */
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using _Core;

namespace _Game
{
	public class DwMapEventManagerCh3Map3 : MapEventManager
	{
		/// <summary>
		/// Inventory keys used to add and later remove the matching items from the player.
		/// </summary>
		const string itemNameCommonRoomKey = "itemNameCommonRoomKey";
		const string itemNameExitKey = "itemNameExitKey";
		const string itemNameKeyCardPasscode = "itemNameKeyCardPasscode";

        /// <summary>
        /// Shared name for the three box tiles, so removing the event by this name disables all of
        /// them at once.
        /// </summary>
        const string examineBoxesEventName = "examine_boxes";

        /// <summary>
        /// Tile where rescued survivors leave the map; set to the map's player start tile in the
        /// constructor.
        /// </summary>
        Point allyEscapeTile;
        /// <summary>
        /// Area a following survivor must enter before being sent on to the escape tile.
        /// </summary>
        Rectangle rectangleAllyEscape;

		Entity entityWithCommonRoomKey;
		Entity entityWithStaffRoomKeyCode;
		Entity entityWithExitMapKey;
		Entity entityDoorCommonRoom;
		Entity entityDoorStaffRoom;
		Entity entityDoorExit;
		/// <summary>
		/// Survivors still to be rescued; entries leave this list when they reach the escape tile
		/// or are killed.
		/// </summary>
		List<Entity> entityAlliesToSave = new List<Entity>();

		/// <summary>
		/// Overwritten in the constructor by UIKeyPadPanel.GetRandomPasscode, so the keycard text
		/// and the keypad check share that random value.
		/// </summary>
		int passCode = 9999;

		public DwMapEventManagerCh3Map3(Map _map, Chapter _chapter) : base(_map, _chapter)
		{
			missionTextTitle = "Find out what's going on";
			missionTextInventory = missionTextTitle;

			List<Point> tiles = new List<Point>();

			tiles.Clear();
			tiles.Add(Temp.Point(28, 10));
			// Each event fires on its listed tiles with the given prompt; computer3 reuses
			// OnUseComputer1, so two terminals show the same notes.
			AddEventOnEnteredTile("computer1", "USE COMPUTER", new System.EventHandler(OnUseComputer1), tiles);

			tiles.Clear();
			tiles.Add(Temp.Point(29,14));
			AddEventOnEnteredTile("computer2", "USE COMPUTER", new System.EventHandler(OnUseComputer2), tiles);

			tiles.Clear();
			tiles.Add(Temp.Point(24, 13));
			AddEventOnEnteredTile("computer3", "USE COMPUTER", new System.EventHandler(OnUseComputer1), tiles);

			tiles.Clear();
			tiles.Add(Temp.Point(22, 13));
			AddEventOnEnteredTile("tv1", "WATCH TV", new System.EventHandler(OnWatchTv), tiles);

            tiles.Clear();
            tiles.Add(Temp.Point(26, 22));
            tiles.Add(Temp.Point(42, 5));
            tiles.Add(Temp.Point(29, 22));
            // One event covers three box tiles, all sharing the OnExaminePallets handler.
            AddEventOnEnteredTile(examineBoxesEventName, "EXAMINE BOXES", new System.EventHandler(OnExaminePallets), tiles);

            allyEscapeTile = map.playerStartTile;

            // The escape area spans tiles x 18 to 21 and y 16 to 18, since a Rectangle contains X
            // up to X + Width - 1 and Y up to Y + Height - 1.
            rectangleAllyEscape.X = 18;
            rectangleAllyEscape.Y = 16;
            rectangleAllyEscape.Width = 4;
            rectangleAllyEscape.Height = 3;

            entityWithCommonRoomKey = GameBase.ptr.EntityManagerContainer.FromKey("entityWithCommonRoomKey");
			entityWithCommonRoomKey.Flags.Set(EntityFlag.DONT_USE_EFFECT, true);
			entityWithExitMapKey = GameBase.ptr.EntityManagerContainer.FromKey("entityWithExitMapKey");
			entityWithExitMapKey.Flags.Set(EntityFlag.DONT_USE_EFFECT, true);

			entityDoorExit = GameBase.ptr.EntityManagerContainer.FromKey("entityDoorExit");
			// Doors start with LOCKED false; OnInteract switches it to true when the matching key
			// is picked up.
			entityDoorExit.Flags.Set(EntityFlag.LOCKED, false);
			entityDoorExit.Description = "THIRD FLOOR";

			entityDoorCommonRoom = GameBase.ptr.EntityManagerContainer.FromKey("entityDoorCommonRoom");
			entityDoorCommonRoom.Flags.Set(EntityFlag.LOCKED, false);
			entityDoorCommonRoom.Description = "COMMON ROOM";

			entityDoorStaffRoom = GameBase.ptr.EntityManagerContainer.FromKey("entityDoorStaffRoom");
			entityDoorStaffRoom.Flags.Set(EntityFlag.LOCKED, false);
			// KEYPAD marks the staff room door as keypad-operated; OnOpenKeyPad matches it and
			// OnUseKeyPadSuccess clears the flag.
			entityDoorStaffRoom.Flags.Set(EntityFlag.KEYPAD, true);
			entityDoorStaffRoom.Description = "STAFF ROOM";

			entityWithStaffRoomKeyCode = GameBase.ptr.EntityManagerContainer.FromKey("entityWithStaffRoomKeyCode");
			entityWithStaffRoomKeyCode.Flags.Set(EntityFlag.DONT_USE_EFFECT, true);

			passCode = UIKeyPadPanel.GetRandomPasscode();

			List<Entity> allies = new List<Entity>();

			// Fills the local list with every ally registered under the key allyToSave.
			GameBase.ptr.EntityManagerContainer[(int)EntityManagerName.ALLIES].FromKey("allyToSave", allies);
			foreach(Entity ally in allies)
			{
				// Until spoken to, survivors cannot be hurt or converted, run away, and can start
				// a conversation.
				ally.Flags.Set(EntityFlag.INVULNERABLE, true);
                ally.Flags.Set(EntityFlag.NO_CONVERT, true);
                ally.Flags.Set(EntityFlag.CONVERSATION, true);
                ally.AIOrder = AIOrder.RUN_AWAY;

                // When GetInt(3) returns 0 the survivor is marked infected, with a countdown of
                // 30000 until it changes into a zombie.
                if (GameBase.ptr.Rand.GetInt(3) == 0)
                {
                    ally.AwarenessComponentLookup.IsInfected = true;
                    ally.AwarenessComponentLookup.TimeUntilChangeIntoZombie = 30000;
                }

                entityAlliesToSave.Add(ally);
			}
        }
		public override bool OnChangeTile(Entity entity)
		{

			// Survivors are handled here entirely and return true without calling the base
			// handler; other entities fall through to it.
			if (entityAlliesToSave.Contains(entity))
			{
				// Only survivors whose AIOrder is NONE are checked against the escape area;
				// setting HEALED below keeps the same one from being redirected twice.
				if (entity.AIOrder == AIOrder.NONE)
				{
					// For example, a survivor at tile (19, 17) is inside the area, while one at
					// (22, 17) is not.
					if (rectangleAllyEscape.Contains(entity.PositionTile))
					{
						portraitManager.Remove(entity);
						entity.AIOrder = AIOrder.HEALED;
						entity.Flags.Set(EntityFlag.CONVERT_TO_ALLY, false);
						entity.Flags.Set(EntityFlag.RANDOM_WANDER, true);
						entity.Flags.Set(EntityFlag.FADE_AND_DEATH, false);
						entity.Flags.Set(EntityFlag.NO_CONVERT, false);
						// Sends the survivor toward the world position of the escape tile.
						entity.PositionToMoveTo = map.MapToWorld(allyEscapeTile);

						// FROM_MAP acts as a once-only guard, so the heading-to-safety voice plays
						// at most once per survivor.
						if (!entity.Flags.Get(EntityFlag.FROM_MAP))
						{
                            entity.Flags.Set(EntityFlag.FROM_MAP, true);

                            // If PlayVoice returns null for the recorded line, the survivor's
                            // generic voice event is played instead.
                            if (GameBase.ptr.AudioManager.PlayVoice("vo_player_Dw1_survivor_heading_to_safety") == null)
                            {
                                entity.PlayVoice(VoiceEvent.GENERIC_7);
                            }
                        }
					}
				}

				// Checked on every tile change whatever the AIOrder, so any survivor standing on
				// the escape tile is removed.
				if(entity.PositionTile == allyEscapeTile)
				{
					entity.FadeAndDie();
					entityAlliesToSave.Remove(entity);

					// Each rescued survivor sends one progress update to each of the two
					// achievements.
					GameBase.ptr.AchievementManager.UpdateAchievementProgress(AchievementType.COMPLETE_A_CHAPTER);
					GameBase.ptr.AchievementManager.UpdateAchievementProgress(AchievementType.COMPLETE_A_STAGE);
				}
				return true;
			}
			return base.OnChangeTile(entity);
		}
		public override void OnStartConversation(Entity entity)
		{
			if (entityAlliesToSave.Contains(entity))
			{
				// Clearing CONVERSATION keeps this survivor from starting the dialogue again.
				entity.Flags.Set(EntityFlag.CONVERSATION, false);
				portraitManager.Add(entity);
				conversation.Clear();
				conversation.Add(entity, "Some of us are are hiding on this floor, please show us how to get out!");
				conversation.Add(player, "Ok, follow me to the stairs to the lower floor");
				conversation.Add(entity, "Thanks, take this you might find it useful");
				// The same handler is passed for both callbacks, so OnSpokenToSurvivor runs
				// however the conversation ends.
				conversation.Start(entity, new System.EventHandler(this.OnSpokenToSurvivor), new System.EventHandler(this.OnSpokenToSurvivor));
				return;
			}
			base.OnStartConversation(entity);
		}
		public void OnSpokenToSurvivor(object sender, System.EventArgs args)
		{
			// Applies to every remaining survivor, not only the one spoken to: each is set to
			// HEAL, may convert to an ally, and becomes vulnerable.
			foreach (Entity ally in entityAlliesToSave)
			{
				ally.AIOrder = AIOrder.HEAL;
				ally.Flags.Set(EntityFlag.CONVERT_TO_ALLY, true);
				ally.Flags.Set(EntityFlag.INVULNERABLE, false);
			}

			mapManager.OnPlayerFoundHealth();
		}
		public override void OnInteract(Entity entity)
		{
			if (entityWithCommonRoomKey == entity)
			{
				string desc = "Key to common room";
				player.ItemCarrierComponentLookup.Add(itemNameCommonRoomKey, "Key", desc, "ui_icon_key");
				// Switches the common room door's LOCKED flag to true now that the key is held;
				// OnOpenDoor later takes the key back.
				entityDoorCommonRoom.Flags.Set(EntityFlag.LOCKED, true);
				mapManager.OnPlayerReceivedKey(desc);
				// Nulling the field and removing the entity from interaction keep the key from
				// being handed out twice.
				entityWithCommonRoomKey = null;
				RemoveEntityFromInteractionManager(entity);
				return;
			}
			if (entityWithStaffRoomKeyCode == entity)
			{
				// The description embeds the random passcode, which is how the player learns the
				// number the keypad expects.
				string desc = "KEYCARD (passcode : " + passCode.ToString() + ")";

				string textureName = "ui_icon_keycard";
				player.ItemCarrierComponentLookup.Add(itemNameKeyCardPasscode, "Keycard", desc, textureName);
				mapManager.OnPlayerReceivedItem(textureName, desc);
				entityWithStaffRoomKeyCode = null;
				RemoveEntityFromInteractionManager(entity);
				return;
			}
			if (entityWithExitMapKey == entity)
			{
				string desc = "Key to stairwell";
				player.ItemCarrierComponentLookup.Add(itemNameExitKey, "Key", desc, "ui_icon_key");
				entityDoorExit.Flags.Set(EntityFlag.LOCKED, true);
				mapManager.OnPlayerReceivedKey(desc);

				entityWithExitMapKey = null;
				RemoveEntityFromInteractionManager(entity);

				// Once the stairwell key is taken, tiles (23, 23) to (25, 23) join exitTiles,
				// which lead through OnExitMapTiles to OnExitMap.
				exitTiles.Add(new Point(23,23));
				exitTiles.Add(new Point(24,23));
				exitTiles.Add(new Point(25,23));

				return;
			}
			base.OnInteract(entity);
		}
		public override void OnOpenKeyPad(Entity entity)
		{
			// Only the staff room door opens a keypad panel, and the check stops matching once
			// OnUseKeyPadSuccess has nulled the field.
			if (entity == entityDoorStaffRoom)
			{
				// passCode is handed to the panel as the expected entry, with OnUseKeyPadSuccess
				// as the success handler.
				mapManager.AddKeyPadPanel(passCode, new System.EventHandler(this.OnUseKeyPadSuccess), null);
			}
		}
		public void OnUseKeyPadSuccess(object sender, System.EventArgs args)
		{
			mapManager.RemoveFloatingEntity();
			// The keycard is consumed, then the door's LOCKED flag becomes true and KEYPAD is
			// cleared, as the key doors do after pickup.
			player.ItemCarrierComponentLookup.Remove(itemNameKeyCardPasscode);
			entityDoorStaffRoom.Flags.Set(EntityFlag.LOCKED, true);
			entityDoorStaffRoom.Flags.Set(EntityFlag.KEYPAD, false);
            // Clearing the field makes OnOpenKeyPad ignore this door from now on.
            entityDoorStaffRoom = null;
		}
		public override void OnOpenDoor(Entity entity)
		{
			// Opening a matched door consumes its key and clears the field; doors not matched here
			// get no base handling.
			if (entityDoorCommonRoom == entity)
			{
				player.ItemCarrierComponentLookup.Remove(itemNameCommonRoomKey);
                entityDoorCommonRoom = null;
				return;
			}
			if (entityDoorExit == entity)
			{
				player.ItemCarrierComponentLookup.Remove(itemNameExitKey);
                entityDoorExit = null;
				return;
			}
		}
		public override void OnKilledEntity(Entity entity)
		{
			// A killed survivor is dropped so later rescue and conversation handling skip it.
			if (entityAlliesToSave.Contains(entity))
			{
				entityAlliesToSave.Remove(entity);
			}
			base.OnKilledEntity(entity);
		}
        public override string MusicName()
        {
            return "ZodiacPage_Ambient";
        }
        public void OnUseComputer1(object sender, System.EventArgs args)
		{
            mapManager.AddComputerPanel("Medical notes by Dr G. Chesterton.\n\nThe strange infection is beginning to spread throughout the hospital building. Two members of staff have also begun to show clear symptoms and have been asked not to leave the hospital premises.", "We have already notified the authorities and requested assistance. The earliest cases of the infection appeared to have slipped into some kind of passive state, similar to a coma. We are continuing to administer treatment as best we can.");
        }
		public void OnUseComputer2(object sender, System.EventArgs args)
		{
			mapManager.AddEmailPanel("To : head nurse, evening shift.\n\nMr Hancock in room 15 has wet his pants again. Can you get him a bedpan or something? They don't pay me enough for this!");
        }
		public void OnWatchTv(object sender, System.EventArgs args)
		{
            mapManager.AddTvPanel("textures/panels/tv_news_3", "A state of emergency has been declared. The authorities have declared that the army has been mobilized to enforce martial law. All citizens are advised to stay indoors and not leave their houses or places of work until further notice.");
        }
        /// <summary>
        /// Shows a one-page information panel and then removes the box event, so the text appears
        /// only once across all three tiles.
        /// </summary>
        public void OnExaminePallets(object sender, System.EventArgs args)
        {
            List<string> headers = new List<string>();
            headers.Add(string.Empty);
            List<string> text = new List<string>();
            text.Add("The boxes are full of little potted green and red herbs.\n\nWhat on earth are they all for?");
            mapManager.AddInformationPanel("textures/panels/ui_blank_panel_very_large", headers, text);
            RemoveEventOnEnteredTile(examineBoxesEventName);
        }
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }
		public override void OnExitMapTiles(object sender, System.EventArgs args)
		{
			// Leaving by the exit tiles takes the same path as OnExitMap.
			OnExitMap();
		}
		public override void OnExitMap()
		{
			// Queues Ch3Map4 as the next map to load.
			Map.mapToLoad = "Ch3Map4";
		}
    }
}
