/*
 * Scripts a map where the player finds a missing patrol survivor, receives a keycard with a random
 * passcode, and leaves through a keypad door. The constructor finds the doors, the key holder and
 * the survivor by key. The survivor's conversation ends in OnConversationFinished, which hands
 * over the keycard and sends all non-player allies to the player's start tile, where OnChangeTile
 * removes them. The main office key works like a key door: picking it up changes the door's LOCKED
 * flag and opening the door consumes the key. Opening the exit door leads straight to OnExitMap.
 */
using _Core;
using Microsoft.Xna.Framework;

namespace _Game
{
	public class DwMapEventManagerCh6Map3 : MapEventManager
	{
		const string itemNameExitKeyCard = "itemNameExitKeyCard";
		const string itemNameMainOfficeKey = "itemNameMainOfficeKey";

		Entity entityDoorExit;
		Entity entityDoorMainOffice;
		Entity entityMissingPatrolSurvivor;
		Entity entityWithMainOfficeKey;

		/// <summary>
		/// Overwritten first thing in the constructor with a random passcode, which later appears
		/// in the keycard description.
		/// </summary>
		int passCode = 9999;

		public DwMapEventManagerCh6Map3(Map _map, Chapter _chapter) : base(_map, _chapter)
		{
			passCode = UIKeyPadPanel.GetRandomPasscode();
			missionTextTitle = "Find the missing patrol";
			missionTextInventory = missionTextTitle;

			entityDoorExit = GameBase.ptr.EntityManagerContainer.FromKey("entityDoorExit");
			// Both doors start with LOCKED false; the exit also gets KEYPAD so OnOpenKeyPad can
			// match it.
			entityDoorExit.Flags.Set(EntityFlag.LOCKED, false);
			entityDoorExit.Flags.Set(EntityFlag.KEYPAD, true);
			entityDoorExit.Description = "LOADING BAYS";

			entityDoorMainOffice = GameBase.ptr.EntityManagerContainer.FromKey("entityDoorMainOffice");
			entityDoorMainOffice.Flags.Set(EntityFlag.LOCKED, false);
  			entityDoorMainOffice.Description = "MAIN OFFICE";

			entityWithMainOfficeKey = GameBase.ptr.EntityManagerContainer.FromKey("entityWithMainOfficeKey");
			entityWithMainOfficeKey.Flags.Set(EntityFlag.DONT_USE_EFFECT, true);



			// Looked up in the ALLIES manager; it stays invulnerable and able to talk until its
			// conversation finishes.
			entityMissingPatrolSurvivor = GameBase.ptr.EntityManagerContainer[(int)EntityManagerName.ALLIES].FromKey("entityMissingPatrolSurvivor");
			entityMissingPatrolSurvivor.Flags.Set(EntityFlag.INVULNERABLE, true);
			entityMissingPatrolSurvivor.Flags.Set(EntityFlag.CONVERSATION, true);
		}

		public override void OnOpenKeyPad(Entity entity)
		{
			// Only the exit door gets a keypad panel, checked against passCode.
			if (entity == entityDoorExit)
			{
				mapManager.AddKeyPadPanel(passCode, new System.EventHandler(this.OnUseKeyPadSuccess), null);
			}
		}
		public void OnUseKeyPadSuccess(object sender, System.EventArgs args)
		{
			mapManager.RemoveFloatingEntity();
			// The field is left set here so OnOpenDoor can still recognise the exit door and call
			// OnExitMap.
			entityDoorExit.Flags.Set(EntityFlag.LOCKED, true);
			entityDoorExit.Flags.Set(EntityFlag.KEYPAD, false);
		}


		public override bool OnChangeTile(Entity entity)
		{
			// The survivor field is null only after OnConversationFinished, so allies are removed
			// at the start tile only once they have been sent there.
			if (entityMissingPatrolSurvivor == null && entity.IsAlly() && !entity.IsPlayer())
			{
				// Arrival needs an exact match with the player's start tile; the base handler runs
				// in every case.
				if (map.playerStartTile == entity.PositionTile)
				{
                    entity.FadeAndDie();
				}
			}
			return base.OnChangeTile(entity);
		}

		private void OnConversationFinished(object sender, System.EventArgs args)
		{
			// Embedding the passcode in the description tells the player what to enter on the exit
			// keypad.
			string desc = "KEYCARD (passcode : " + passCode.ToString() + ")";

			string textureName = "ui_icon_keycard";
			player.ItemCarrierComponentLookup.Add(itemNameExitKeyCard, "Keycard", desc, textureName);
			mapManager.OnPlayerReceivedItem(textureName, desc);

			// Clearing the field stops the survivor's conversation branch from matching again and
			// enables the start-tile removal in OnChangeTile.
			entityMissingPatrolSurvivor = null;

            // Every non-player ally, not just the survivor, stops converting, wanders, runs away
            // and heads for the player's start tile.
            foreach (Entity entity in GameBase.ptr.EntityManagerContainer[(int)EntityManagerName.ALLIES])
            {
                if (!entity.IsPlayer())
                {
                    entity.Flags.Set(EntityFlag.INVULNERABLE, false);
                    entity.Flags.Set(EntityFlag.CONVERT_TO_ALLY, false);
                    entity.Flags.Set(EntityFlag.RETAIN_CONVERSION_DATA, false);
                    entity.Flags.Set(EntityFlag.RANDOM_WANDER, true);
                    entity.Flags.Set(EntityFlag.NO_CONVERT, true);
                    entity.AIOrder = AIOrder.RUN_AWAY;
                    entity.PositionToMoveTo = map.MapToWorld(map.playerStartTile);
                }
            }

            // With more than five entities in ALLIES, for example the player and five others, the
            // civilian-conversion achievement gets progress.
            if (GameBase.ptr.EntityManagerContainer[(int)EntityManagerName.ALLIES].Count > 5)
            {
                GameBase.ptr.AchievementManager.UpdateAchievementProgress(AchievementType.CONVERT_CIVILIAN3);
            }
        }
        public override void OnInteract(Entity entity)
		{
			if (entityWithMainOfficeKey == entity)
			{
				// The key is given only if the player does not hold it yet; otherwise the
				// interaction falls through to the base handler.
				if (!player.ItemCarrierComponentLookup.ContainsKey(itemNameMainOfficeKey))
				{
					entityWithMainOfficeKey = null;
					entityDoorMainOffice.Flags.Set(EntityFlag.LOCKED, true);

					string desc = "Key to office";
					player.ItemCarrierComponentLookup.Add(itemNameMainOfficeKey, "Key", desc, "ui_icon_key");
					mapManager.OnPlayerReceivedKey(desc);

					RemoveEntityFromInteractionManager(entity);
					return;
				}
			}
			base.OnInteract(entity);
		}
		public override void OnOpenDoor(Entity entity)
		{
			if (entityDoorExit == entity)
			{
				// Opening the exit consumes the keycard and moves straight on to the next map.
				player.ItemCarrierComponentLookup.Remove(itemNameExitKeyCard);
                entityDoorExit = null;
				OnExitMap();
				return;
			}
			if (entityDoorMainOffice == entity)
			{
				player.ItemCarrierComponentLookup.Remove(itemNameMainOfficeKey);
                entityDoorMainOffice = null;
				return;
			}
			
		}
		public override void OnKilledEntity(Entity entity)
		{
			base.OnKilledEntity(entity);
		}
		public override void OnStartConversation(Entity entity)
		{
			// The dialogue branches on the ALLIES count: more than two, such as the player and two
			// others, gives the squad line, otherwise the lost-squad lines.
			if (entityMissingPatrolSurvivor == entity)
			{
				portraitManager.Add(entity);
				conversation.Add(entity, "Thank god! I've been hiding in here for hours every since my patrol got attacked by those things.");
				if (GameBase.ptr.EntityManagerContainer[(int)EntityManagerName.ALLIES].Count > 2)
				{
					conversation.Add(player, "I'm just glad we found you. You should head back to the army base with my squad");
				}
				else
				{
					conversation.Add(entity, "Is it just you? I was expecting more reinforcements...");
					conversation.Add(player, "I lost a squad of men getting here.");
				}
				conversation.Add(player, "Listen, I need to make it into the city. Do you know how to get to the warehouse loading area?");
				conversation.Add(entity, "Yes, take this keycard. If I were you I'd find a working truck and use that to drive into the city.");
				conversation.Add(entity, "By the way, we ran into some civilians a while back. They told us that the survivors have grouped together.");
				conversation.Add(entity, "They can't get past the zombies so they've taken over the university buildings and gathered there.");
				conversation.Add(player, "That's near where my son lives... I have to get there...");
				conversation.Add(entity, "You must be crazy to go any further into the city; it's a war zone in there.");
				conversation.Add(entity, "Anyway I'm going back now. Thanks for finding me. Good luck, you'll need it!");
				// Both callbacks are OnConversationFinished, and base.OnStartConversation still
				// runs afterward for this entity as well.
				conversation.Start(entity, new System.EventHandler(this.OnConversationFinished), new System.EventHandler(this.OnConversationFinished));
			}
			base.OnStartConversation(entity);
		}
        public override string MusicName()
        {
            return "ZodiacEgypt_Ambient";
        }
        public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);
		}
		
		public override void OnExitMap()
		{
			// Queues Ch6Map4 as the next map to load.
			Map.mapToLoad = "Ch6Map4";
		}
	}
}
