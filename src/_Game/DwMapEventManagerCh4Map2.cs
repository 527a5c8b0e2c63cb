/*
 * Scripts one city map level. The constructor looks up named doors, corpses and survivors, sets
 * their flags, registers tile-triggered events and zombie patrol routes, and sets the mission
 * text. The overridden hooks then react to doors, keypads, interactions, conversations, tile
 * changes and deaths, and they share the entity fields as progress state. A handler usually nulls
 * a field or clears a list once its step is done, so the matching branch cannot fire again.
 * Progress runs from the keycard holder's conversation, which gives a keycard showing the random
 * passcode, to the police station keypad, the cell-unlock tile, the corpse holding the office key
 * and the office door. Survivors who reach the area around the player start tile fade out, the
 * pilot's death fails the objective, and leaving through the exit tiles sets the next map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using _Core;

namespace _Game
{
	public class DwMapEventManagerCh4Map2 : MapEventManager
	{
		/// <summary>
		/// Inventory item keys used both when the items are added and when OnOpenDoor or
		/// OnUseKeyPadSuccess removes them, so every Add and Remove must use the same constant.
		/// </summary>
		private const string			KeyToDoorOffices			= "KeyToDoorOffices";
		private const string			PoliceStationKeyCard		= "PoliceStationKeyCard";
		/// <summary>
		/// Shared by AddEventOnEnteredTile in the constructor and RemoveEventOnEnteredTile in
		/// OnUnlockCells, so the trigger can be removed by name after its first use.
		/// </summary>
		private const string			EventNameUnlockCells		= "unlock_cells";

		/// <summary>
		/// Tile-space area around the player start tile; OnChangeTile treats the drunk, the keycard
		/// holder and any listed survivor entering it as escaped.
		/// </summary>
		private Rectangle				rectangleAllyEscape;

		/// <summary>
		/// Set to null after the key is taken, so OnInteract hands out the office key only once.
		/// </summary>
		private Entity					entityCorpseWithOfficesKey;
		/// <summary>
		/// Survivors that can be spoken to and sent to safety; an entry is removed when it reaches
		/// rectangleAllyEscape.
		/// </summary>
		private List<Entity>			entityAlliesToSave			= new List<Entity>();
		/// <summary>
		/// Cleared as a whole after the first conversation with any member of the group.
		/// </summary>
		private List<Entity>			entityAlliesStayingPut		= new List<Entity>();
		private Entity					entityPilot;
		private Entity					entityPoliceman;
		/// <summary>
		/// Filled in the constructor with every cell door, then emptied by OnUnlockCells after it
		/// opens them.
		/// </summary>
		private List<Entity>			entityDoorCells				= new List<Entity>();
		private Entity					entityDrunk;
		private Entity					entityPoliceStationKeyCardHolder;
		/// <summary>
		/// Becomes null once the corpse is examined; the sister conversation checks this to decide
		/// whether the player has read the note.
		/// </summary>
		private Entity					entityCorpseSister;
		private Entity					entitySister;

		private Entity					entityDoorCafe1;
		private Entity					entityDoorCafe2;
		private Entity					entityDoorWarehouse;
		private Entity					entityDoorPoliceStation;
		private Entity					entityDoorBar;
		private Entity					entityDoorYmca;
		private Entity					entityDoorOffices;

		/// <summary>
		/// Replaced in the constructor by UIKeyPadPanel.GetRandomPasscode; the same value is
		/// printed on the keycard description and handed to the keypad panel.
		/// </summary>
		private int						passCode					= 9999;

		public DwMapEventManagerCh4Map2(Map _map, Chapter _chapter)
			: base(_map, _chapter)
		{
			// Setup exit tiles
			exitTiles.Add(Temp.Point(107, 10));
			exitTiles.Add(Temp.Point(108, 10));
			exitTiles.Add(Temp.Point(109, 10));

			missionTextTitle		= "Head east towards the army base (pilot must survive)";
			missionTextInventory	= missionTextTitle;

			// Get the passcode
			passCode				= UIKeyPadPanel.GetRandomPasscode();

			// Get doors
			entityDoorCafe1 = GameBase.ptr.EntityManagerContainer.FromKey("entityDoorCafe1");
			entityDoorCafe1.Description	= "CAFE";
			entityDoorCafe2 = GameBase.ptr.EntityManagerContainer.FromKey("entityDoorCafe2");
			entityDoorCafe2.Description	= "CAFE";
			entityDoorWarehouse = GameBase.ptr.EntityManagerContainer.FromKey("entityDoorWarehouse");
			entityDoorWarehouse.Description	= "GROCERY WAREHOuSE";
			entityDoorPoliceStation = GameBase.ptr.EntityManagerContainer.FromKey("entityDoorPoliceStation");
			// The police station door starts with Locked false and KeyPad true; OnUseKeyPadSuccess
			// sets the opposite values once the correct code is entered.
			entityDoorPoliceStation.Flags.Set(EntityFlag.Locked, false);
			entityDoorPoliceStation.Flags.Set(EntityFlag.KeyPad, true);
			entityDoorPoliceStation.Description	= "POLICE STATION";
			entityDoorBar = GameBase.ptr.EntityManagerContainer.FromKey("entityDoorBar");
			entityDoorBar.Description	= "BAR";
			entityDoorYmca = GameBase.ptr.EntityManagerContainer.FromKey("entityDoorYmca");
			entityDoorYmca.Description	= "YMCA";
			entityDoorOffices = GameBase.ptr.EntityManagerContainer.FromKey("entityDoorOffices");
			// Locked stays false here and is set true only by OnInteract, when the player takes
			// the office key from the corpse.
			entityDoorOffices.Flags.Set(EntityFlag.Locked, false);
			entityDoorOffices.Description	= "OFFICES";

			// Collects every door with this key into entityDoorCells, all treated as cells.
			GameBase.ptr.EntityManagerContainer[(int)EntityManagerType.DOOR].FromKey("door_bars_medium", entityDoorCells);
			foreach (Entity entity in entityDoorCells)
			{
				entity.Description	= "CELL";
				entity.Flags.Set(EntityFlag.Locked, false);
			}

			entityCorpseWithOfficesKey = GameBase.ptr.EntityManagerContainer.FromKey("entityCorpseWithOfficesKey");
			// Both corpses are made inspectable; OnInteract handles each one once and then nulls
			// its field.
			entityCorpseWithOfficesKey.Flags.Set(EntityFlag.Inspectable, true);
			entityCorpseSister = GameBase.ptr.EntityManagerContainer.FromKey("entityCorpseSister");
			entityCorpseSister.Flags.Set(EntityFlag.Inspectable, true);

			// Setup area where survivor escapes
			rectangleAllyEscape.X = map.playerStartTile.X - 1;
			// With the X offset above and these values, the area spans columns start-1 to start+2
			// and rows start-1 to start+1, because Rectangle.Contains excludes the right and
			// bottom edges. A start tile of (20, 10) gives columns 19 to 22 and rows 9 to 11.
			rectangleAllyEscape.Y = map.playerStartTile.Y - 1;
			rectangleAllyEscape.Width = 4;
			rectangleAllyEscape.Height = 3;

			// Setup pilot
			entityPilot = GameBase.ptr.EntityManagerContainer.FromKey("ally_pilot_human");
			// The pilot follows the player and cannot be infected; OnKilledEntity still fails the
			// objective if the pilot dies.
			entityPilot.Flags.Set(EntityFlag.InvincibleForLevel, true);
			entityPilot.AIOrder = AIOrder.Follow;
			entityPilot.Flags.Set(EntityFlag.StayWithPlayer, true);
			entityPilot.Flags.Set(EntityFlag.Infectable, false);
			entityPilot.Description = "PILOT";
			entityPilot.AwarenessComponentLookup.CanBeInfected = false;

			// Setup policeman
			entityPoliceman = GameBase.ptr.EntityManagerContainer.FromKey("ally_police_human");
			// These flags make the policeman and the sister conversation partners, handled by
			// their branches in OnStartConversation.
			entityPoliceman.Flags.Set(EntityFlag.Popup, true);
			entityPoliceman.Flags.Set(EntityFlag.ConversationListener, true);
			entitySister = GameBase.ptr.EntityManagerContainer.FromKey("entitySister");
			entitySister.Flags.Set(EntityFlag.Popup, true);
			entitySister.Flags.Set(EntityFlag.ConversationListener, true);
			entitySister.Description = "EMILY";

			// Setup drunk
			entityDrunk = GameBase.ptr.EntityManagerContainer.FromKey("entityDrunk");
			// Like the keycard holder below, the drunk is not infectable and is sent toward the
			// start tile after talking, which places them inside rectangleAllyEscape.
			entityDrunk.Flags.Set(EntityFlag.Popup, true);
			entityDrunk.Flags.Set(EntityFlag.ConversationListener, true);
			entityDrunk.Flags.Set(EntityFlag.StayWithPlayer, true);
			entityDrunk.Flags.Set(EntityFlag.Infectable, false);

			// Setup keycard holder
			entityPoliceStationKeyCardHolder = GameBase.ptr.EntityManagerContainer.FromKey("entityPoliceStationKeyCardHolder");
			entityPoliceStationKeyCardHolder.Flags.Set(EntityFlag.Popup, true);
			entityPoliceStationKeyCardHolder.Flags.Set(EntityFlag.ConversationListener, true);
			entityPoliceStationKeyCardHolder.Flags.Set(EntityFlag.StayWithPlayer, true);
			entityPoliceStationKeyCardHolder.Flags.Set(EntityFlag.Infectable, false);

			// Create events to start when entering certain tiles
			List<Point> eventPositions = new List<Point>();
			// Single trigger tile for the cell release; OnUnlockCells removes this event after its
			// first use.
			eventPositions.Add(Temp.Point(103, 38));
			AddEventOnEnteredTile(EventNameUnlockCells, "UNLOCK CELLS", OnUnlockCells, eventPositions);

			eventPositions.Clear();
			eventPositions.Add(Temp.Point(94, 29));
			eventPositions.Add(Temp.Point(95, 29));
			eventPositions.Add(Temp.Point(96, 29));
			AddEventOnEnteredTile("tv1", "WATCH TV", OnWatchTv2, eventPositions);

			eventPositions.Clear();
			eventPositions.Add(Temp.Point(9, 2));
			eventPositions.Add(Temp.Point(10, 2));
			eventPositions.Add(Temp.Point(95, 29));
			eventPositions.Add(Temp.Point(99, 17));
			AddEventOnEnteredTile("tv2", "WATCH TV", OnWatchTv1, eventPositions);

			eventPositions.Clear();
			eventPositions.Add(Temp.Point(29, 3));
			eventPositions.Add(Temp.Point(30, 3));
			eventPositions.Add(Temp.Point(31, 3));
			eventPositions.Add(Temp.Point(32, 3));
			eventPositions.Add(Temp.Point(33, 3));
			eventPositions.Add(Temp.Point(34, 3));
			AddEventOnEnteredTile("bar", "GET DRUNK", OnExamineBar, eventPositions);

			eventPositions.Clear();
			eventPositions.Add(Temp.Point(91, 29));
			eventPositions.Add(Temp.Point(83, 34));
			AddEventOnEnteredTile("computer1", "USE COMPUTER", OnUsePoliceComputer, eventPositions);

			eventPositions.Clear();
			eventPositions.Add(Temp.Point(91, 19));
			AddEventOnEnteredTile("computer2", "USE COMPUTER", OnUseOfficeComputer, eventPositions);

			eventPositions.Clear();
			eventPositions.Add(Temp.Point(16, 28));
			AddEventOnEnteredTile("computer3", "USE COMPUTER", OnUseWarehouseComputer, eventPositions);

			// Setup zombie patrol 1
			var listWorldPositions		= new List<Vector2>();
			var listTilePositions		= new List<Point>();
			// Route 1 is a closed loop of four corners: from (42, 23) up to (42, 6), across to
			// (56, 6) and down to (56, 23).
			listTilePositions.Add(new Point(42, 23));
			listTilePositions.Add(new Point(42, 6));
			listTilePositions.Add(new Point(56, 6));
			listTilePositions.Add(new Point(56, 23));
			// Tile corners are converted to world positions before they are handed to AddPatrol.
			map.MapToWorld(listTilePositions, listWorldPositions, true);
			List<Entity> entities = new List<Entity>();
			// Each zombie with this key gets its slow-speed variant and the same waypoints.
			GameBase.ptr.EntityManagerContainer[EntityManagerContainer.EntityManagerType.Enemy].FromKey("zombiePatrol_route_1", entities);
			foreach (Entity entity in entities)
			{
				entity.Speed = entity.VariantsDB.GetFloat(VariantCommonNames.SpeedSlow);
				entity.Flags.Set(EntityFlag.StayWithPlayer, true);
				entity.AddPatrol(listWorldPositions);
			}

			// Setup zombie patrol 2
			listWorldPositions.Clear();
			listTilePositions.Clear();
			// Route 2 has eight corners spanning columns 56 to 78 and rows 2 to 22.
			listTilePositions.Add(new Point(69, 15));
			listTilePositions.Add(new Point(78, 15));
			listTilePositions.Add(new Point(78, 6));
			listTilePositions.Add(new Point(69, 6));
			listTilePositions.Add(new Point(69, 2));
			listTilePositions.Add(new Point(56, 2));
			listTilePositions.Add(new Point(56, 22));
			listTilePositions.Add(new Point(69, 22));
			map.MapToWorld(listTilePositions, listWorldPositions, true);
			entities.Clear();
			GameBase.ptr.EntityManagerContainer[EntityManagerContainer.EntityManagerType.Enemy].FromKey("zombiePatrol_route_2", entities);
			foreach (Entity entity in entities)
			{
				entity.Speed = entity.VariantsDB.GetFloat(VariantCommonNames.SpeedSlow);
				entity.Flags.Set(EntityFlag.StayWithPlayer, true);
				entity.AddPatrol(listWorldPositions);
			}	

			// Setup allied survivor
			GameBase.ptr.EntityManagerContainer[EntityManagerContainer.EntityManagerType.Ally].FromKey("allyToSave", entityAlliesToSave);
			// Each rescuable survivor patrols until spoken to.
			foreach (Entity entity in entityAlliesToSave)
			{
				entity.Flags.Set(EntityFlag.ConversationListener, true);
				entity.Flags.Set(EntityFlag.Popup, true);
				entity.Flags.Set(EntityFlag.StayWithPlayer, true);
				entity.AIOrder = AIOrder.Patrol;

				// The roll is made per survivor, so infection is decided separately for each one
				// and applies only when the call returns 0.
				int random	= GameBase.ptr.Rand.GetInt( 3 );
				if (random == 0)
				{
					entity.AwarenessComponentLookup.IsInfected = true;
					entity.AwarenessComponentLookup.TimeUntilChangeIntoZombie = 30000;			// 30 seconds
				}
			}

			// Allies staying put
			GameBase.ptr.EntityManagerContainer[EntityManagerContainer.EntityManagerType.Ally].FromKey("allyStayingPut", entityAlliesStayingPut);
			// Staying-put survivors get the same conversation flags, but no infection is set here
			// and OnChangeTile does not check them for escape.
			foreach (Entity entity in entityAlliesStayingPut)
			{
				entity.Flags.Set(EntityFlag.ConversationListener, true);
				entity.Flags.Set(EntityFlag.Popup, true);
				entity.Flags.Set(EntityFlag.StayWithPlayer, true);
				entity.AIOrder = AIOrder.Patrol;
			}

			// The target x is the last tile column and y the middle row, both in world units. For
			// a map of 110 by 41 tiles that is column 109 and row 20, because NumTilesY / 2 uses
			// integer division.
			PanCameraToPosition(new Vector2((map.NumTilesX - 1) * Map.MapTileSize, (map.NumTilesY / 2) * Map.MapTileSize), 5000);
		}

		/// <summary>
		/// Only the police station door gets a keypad panel here. Once OnOpenDoor nulls
		/// entityDoorPoliceStation, this comparison no longer matches.
		/// </summary>
		public override void OnOpenKeyPad(Entity entity)
		{
			if (entity == entityDoorPoliceStation)
			{
				// The panel receives the generated passCode and calls OnUseKeyPadSuccess on a
				// match; null is passed as the other callback.
				mapManager.AddKeyPadPanel(passCode, OnUseKeyPadSuccess, null);
			}
		}

		// Keypad the correct passcode, door opens
		public void OnUseKeyPadSuccess(object sender, EventArgs args)
		{
			// Remove floating entity
			mapManager.RemoveFloatingEntity();

			// Remove keycard from player inventory
			player.ItemCarrierComponentLookup.Remove(PoliceStationKeyCard);

			// Open door
			entityDoorPoliceStation.Flags.Set(EntityFlag.Locked, true);
			entityDoorPoliceStation.Flags.Set(EntityFlag.KeyPad, false);
		}

		// Examine computer
		public void OnUsePoliceComputer(object sender, EventArgs args)
		{
			// Each computer handler only shows a fixed email text and changes no state; the
			// constructor registers them by tile.
			mapManager.AddEmailPanel("To : Police captain\nFrom : U.S. Army\n\nWe're establishing a forward command base to the east of your position. Send any survivors this way for evac.");
		}

		public void OnUseWarehouseComputer(object sender, EventArgs args)
		{
			mapManager.AddEmailPanel("To : Police station\nFrom : Grocery warehouse\n\nWe're trapped in the warehouse, those things are trying to break the door down. Send help quickly!");
		}	

		public void OnUseOfficeComputer(object sender, EventArgs args)
		{
			mapManager.AddEmailPanel("To : Ada\nFrom : Helena\n\nHow on earth can Leon prefer you to me? Even Sherry doesn't understand it! Maybe I should introduce him to my sister...");
		}

		public void OnWatchTv1(object sender, EventArgs args)
		{
			mapManager.AddTvPanel("textures/panels/tv_news_1",
				"The situation in the country continues to deteriorate. Police and the army are fighting running battles against the infected, but it seems they are currently losing. The president has ordered a state of national emergency. All military reservists have been called up as the armed forces go to a war footing.");
		}

		public void OnWatchTv2(object sender, EventArgs args)
		{
			mapManager.AddTvPanel("textures/panels/tv_military",
				"This is the United States Army advising all citizens to leave the city immediately. Head east to the forward command base for immediate evacuation");
		}

		public void OnExamineBar(object sender, EventArgs args)
		{
			// The bar trigger plays a single player voice line and changes nothing else.
			GameBase.ptr.AudioManager.PlayVoice("vo_player_Dw1_this_is_not_the_time_to_drink_vodka");
		}

		/// <summary>
		/// Runs the base inventory setup first, then appends the MP5 and a silencer.
		/// </summary>
		protected override void EquipPlayerInventory()
		{
			base.EquipPlayerInventory();

			player.WeaponsComponentLookup.AddWeapon( "weapon_mp5" );
			AddSilencer();
			// Selects the weapon at index NumWeapons() - 1, the last slot; with three weapons that
			// is index 2.
			player.WeaponsComponentLookup.ChangeWeaponByIndex( player.WeaponsComponentLookup.NumWeapons() - 1 );
			// The weapon panel is passed 0 whatever index was selected above.
			GameBase.ptr.MapManager.weaponPanel.OnChangeWeapon( 0 );
		}

		/// <summary>
		/// Removes the key item that matches the opened door, then nulls the door field, so the
		/// item is removed once and later comparisons with that door fail.
		/// </summary>
		public override void OnOpenDoor(Entity entity)
		{
			// Open the door to the offices
			if (entityDoorOffices == entity)
			{
				player.ItemCarrierComponentLookup.Remove( KeyToDoorOffices );
				entityDoorOffices	= null;
			}

			// Open the door to the police station
			else if (entityDoorPoliceStation == entity)
			{
				player.ItemCarrierComponentLookup.Remove(PoliceStationKeyCard);
				entityDoorPoliceStation = null;
			}
		}

		/// <summary>
		/// Returns true when an escaping character was handled here, which skips base processing
		/// for that tile change. Every other entity, or one outside the area, falls through to
		/// base.OnChangeTile.
		/// </summary>
		public override bool OnChangeTile(Entity entity)
		{
			// Test position
			if ( rectangleAllyEscape.Contains(entity.PositionTile) )
			{
				// Drunk has escaped
				if (entityDrunk == entity)
				{
					// FadeAndDie starts the removal, and the field is then nulled, so this branch
					// cannot match the same character again.
					entity.FadeAndDie();
					entityDrunk = null;

					// UsedForConversation makes the escape voice play only once per character. If
					// the player voice call returns null, the character's own cheer plays instead.
					if (entity.Flags.Get(EntityFlag.UsedForConversation) == false)
					{
						entity.Flags.Set(EntityFlag.UsedForConversation, true);
						if (GameBase.ptr.AudioManager.PlayVoice("vo_player_Dw1_survivor_heading_to_safety") == null)
						{
							entity.PlayVoice(VoiceEvent.CheerThree);
						}
					}

					// Don't process any more data for this entity as it will be dying
					return true;
				}

				// Keycard holder has escaped
				else if (entityPoliceStationKeyCardHolder == entity)
				{
					entity.FadeAndDie();
					entityPoliceStationKeyCardHolder = null;

					// Same escape handling as the drunk: fade out, null the field, and play the
					// voice once with the cheer as fallback.
					if (entity.Flags.Get(EntityFlag.UsedForConversation) == false)
					{
						entity.Flags.Set(EntityFlag.UsedForConversation, true);
						if (GameBase.ptr.AudioManager.PlayVoice("vo_player_Dw1_survivor_heading_to_safety") == null)
						{
							entity.PlayVoice(VoiceEvent.CheerThree);
						}
					}

					// Don't process any more data for this entity as it will be dying
					return true;
				}

				// An ally has escaped
				else if (entityAlliesToSave.Contains( entity ))
				{
					entity.FadeAndDie();
					// Removing the survivor keeps later Contains checks in this method and in
					// OnStartConversation from matching it.
					entityAlliesToSave.Remove(entity);

					if (entity.Flags.Get(EntityFlag.UsedForConversation) == false)
					{
						entity.Flags.Set(EntityFlag.UsedForConversation, true);
						if (GameBase.ptr.AudioManager.PlayVoice("vo_player_Dw1_survivor_heading_to_safety") == null)
						{
							entity.PlayVoice(VoiceEvent.CheerThree);
						}
					}

					// Don't process any more data for this entity as it will be dying
					return true;
				}
			}

			return base.OnChangeTile( entity );
		}

		/// <summary>
		/// Handles the two corpses and passes any other entity to base.OnInteract. Each corpse
		/// branch returns early and nulls its field, so it runs once.
		/// </summary>
		public override void OnInteract(Entity entity)
		{
			// Open door to offices
			if (entityCorpseWithOfficesKey == entity)
			{
				string description			= "Key to offices";
				player.ItemCarrierComponentLookup.Add( KeyToDoorOffices, "Key", description, "ui_icon_key" );
				// Locked has been false since the constructor and is set true only here, once the
				// key is in the inventory.
				entityDoorOffices.Flags.Set(EntityFlag.Locked, true);
				mapManager.OnPlayerReceivedKey( description );
				RemoveEntityFromInteractionManager(entity);
				entityCorpseWithOfficesKey = null;

				missionTextTitle		= "Enter the offices";
				missionTextInventory	= missionTextTitle;
				return;
			}

			else if (entityCorpseSister == entity)
			{
				// Nulling entityCorpseSister after the note is shown lets the sister conversation
				// take its reward branch.
				OnExamineCorpseSister();
				entityCorpseSister = null;
				return;
			}

			base.OnInteract( entity );
		}

		/// <summary>
		/// The keycard holder, drunk, policeman and sister branches fall through to
		/// base.OnStartConversation at the end. The two survivor-group branches return early and
		/// skip it.
		/// </summary>
		public override void OnStartConversation(Entity entity)
		{
			// Keycard holder
			if (entity == entityPoliceStationKeyCardHolder)
			{
				// Setup conversation
				conversation.Clear();
				conversation.Add(entity, "You came just in time. Those things were just about to break down the door!");
				conversation.Add(player, "We've cleared the area to the west. If you head that way you should be safe");
				conversation.Add(entity, "Thanks. You might find this useful, it's the access code for the police station");
				conversation.Add(entity, "I work as a cleaner there. There may be more survivors...");

				// The same handler fills both callback slots, so OnSpokenToKeyCardHolder gives the
				// keycard through either one.
				conversation.Start(entity, OnSpokenToKeyCardHolder, OnSpokenToKeyCardHolder);

				// Change ally's AI
				entity.Flags.Set(EntityFlag.ConversationListener, false);
				entity.Flags.Set(EntityFlag.Popup, false);
				// The start tile lies inside rectangleAllyEscape, so walking there ends in the
				// escape branch of OnChangeTile.
				entity.PositionToMoveTo = map.MapToWorld( map.playerStartTile );
				entity.Flags.Set(EntityFlag.StayWithPlayer, true);
			}

			// Drunk
			else if (entity == entityDrunk)
			{
				// Setup conversation
				conversation.Clear();
				conversation.Add(entity, "Are you real? I passed out and when I woke up all these freaks were all over the place.");
				conversation.Add(player, "Yes I am real. And you are going to have one hell of a hangover, believe me!");
				conversation.Add(entityPilot, "The city is being taken over by zombies. If you want to live you should get out of here.");
				conversation.Add(entity, "Zombies? Maybe I should just go straight back to the bar and pour myself another shot...");
				conversation.Add(player, "Don't be stupid, just head west and if you're lucky you will live to drink another day.");
				conversation.Start(entity);

				// Change ally's AI
				entity.Flags.Set(EntityFlag.ConversationListener, false);
				entity.Flags.Set(EntityFlag.Popup, false);
				// Same escape route as the keycard holder; StayWithPlayer was already set for the
				// drunk in the constructor.
				entity.PositionToMoveTo = map.MapToWorld( map.playerStartTile );
			}

			// Policeman
			else if ( entity == entityPoliceman )
			{
				// Nulled at the start, so this conversation can be started only once.
				entityPoliceman = null;

				// Stop listening for conversation
				entity.Flags.Set(EntityFlag.ConversationListener, false);

				// Setup conversation
				conversation.Clear();
				conversation.Add(entity, "Thank god, I thought I was the only one left. Are you reinforcements?");
				conversation.Add(player, "I'm afraid not. We're trying to get to an army base to the east of here");
				conversation.Add(entity, "Well you will need to be careful. Those freaks have pretty much killed everyone around here.");
				conversation.Add(entity, "It started off slow, we thought we could contain it. Soon enough we were overwhelmed.");
				conversation.Add(entity, "I holed up in here when they got inside the station. After a while the screaming stopped.");
				conversation.Add(entityPilot, "We've been picking up survivors and sending them west. You could escape the same way.");
				conversation.Add(entity, "Thanks, but I think I'll take my chances here, just in case any survivors turn up.");
				conversation.Add(entity, "By the way if you need to get into the offices, we locked up an office worker in one of the cells.");
				conversation.Add(entity, "He was infected though... I will be surprised if he hasn't changed already. He should have a key.");
				conversation.Add(entity, "Good luck getting to the base. Take this, you may need it...");
				// OnSpokenToPoliceman gives health through either callback slot.
				conversation.Start(entity, OnSpokenToPoliceman, OnSpokenToPoliceman);
			}

			// Allied survivor to save
			else if ( entityAlliesToSave.Contains(entity) )
			{
				// Stop Popup behaviour
				entity.Flags.Set(EntityFlag.ConversationListener, false);
				entity.Flags.Set(EntityFlag.Popup, false);

				// Assign AI to the ally
				entity.PositionToMoveTo = map.MapToWorld( map.playerStartTile );

				conversation.Clear();
				// GetInt(4) picks one of four single lines, and the cases cover the values 0 to 3.
				switch (GameBase.ptr.Rand.GetInt( 4 ))
				{
					case 0:
						conversation.Add(player, "Head west, that direction is clear for now");
						break;
					case 1:
						conversation.Add(entity, "Thanks for rescuing me!");
						break;
					case 2:
						conversation.Add(entity, "Thank god, I thought I was done for!");
						break;
					case 3:
						conversation.Add(player, "It's clear to the west. If I were you I'd get moving!");
						break;
				}
				
				conversation.Start(entity);
				return;
			}

			// Allied survivor who wants to stay put
			else if ( entityAlliesStayingPut.Contains(entity) )
			{
				// Talking to any one staying-put survivor turns off conversation for the whole
				// group. The list is then cleared, so this branch is not taken again.
				foreach (Entity survivor in entityAlliesStayingPut)
				{
					survivor.Flags.Set(EntityFlag.ConversationListener, false);
				}

				entityAlliesStayingPut.Clear();

				// Setup conversation
				conversation.Clear();
				conversation.Add(player, "It's clear outside if you want to try and escape");
				conversation.Add(entity, "I'm staying put. There's no way I'm risking those streets again!");
				conversation.Start(entity);
				return;
			}

			// Allied sister
			else if ( entitySister == entity )
			{
				conversation.Clear();
				conversation.Add(entity, "Thank god I'm not the only one left! My name's Emily. I got separated from my sister Aimee, have you seen her?");

				// entityCorpseSister is null only after OnInteract has shown the note. Without
				// that, the sister keeps her listener flag and can be spoken to again later.
				if (entityCorpseSister == null)
				{
					conversation.Add(player, "I'm sorry... but she didn't make it...");
					conversation.Add(entity, "Oh god... I can't believe it. I need to be alone now. Please take these... you might need them...");
					conversation.Start(entity, OnFinishedConversationWithSister, OnFinishedConversationWithSister);
				}
				else
				{
					conversation.Add(player, "I'm sorry I haven't come across anyone of that name");
					conversation.Add(entity, "Please let me know if you find her...");
					conversation.Start(entity, null, null);
				}
			}

			// Pass on to base class
			base.OnStartConversation( entity );
		}

		void OnFinishedConversationWithSister(object sender, EventArgs e)
		{
			mapManager.OnPlayerReceivedHealth();
			// Clearing the listener flag and nulling entitySister makes the health reward happen
			// once.
			entitySister.Flags.Set(EntityFlag.ConversationListener, false);
			entitySister = null;
		}

		public void OnExamineCorpseSister()
		{
			mapManager.AddDeadBodyPanel("There's a note on the body:\n\n\"I am dying...\n\nDear sister Emily, I will spend my last moments praying that you have managed to escape this nightmare...Aimee\"");
		}		

		void OnSpokenToKeyCardHolder(object sender, EventArgs e)
		{
			// With passCode 4821 the item reads KEYCARD (passcode : 4821), which is how the keypad
			// code reaches the player.
			string description			= "KEYCARD (passcode : " + passCode + ")";
			player.ItemCarrierComponentLookup.Add( PoliceStationKeyCard, "Keycard", description, "ui_icon_keycard" );
			mapManager.OnPlayerReceivedItem( "ui_icon_keycard", description );
		}	

		void OnSpokenToPoliceman(object sender, EventArgs e)
		{
			mapManager.OnPlayerFoundHealth();
		}

		public override void OnKilledEntity(Entity entity)
		{
			// The failure is reported at entityPilot.Position before the field is nulled, and the
			// pilot's portrait is removed. base.OnKilledEntity runs for every entity.
			if ( entityPilot == entity )
			{
				GameBase.ptr.MapManager.OnFailedObjective( "Pilot has died!", entityPilot.Position );
				this.portraitManager.Remove( entityPilot );
				entityPilot = null;
			}

			base.OnKilledEntity( entity );
		}

		/// <summary>
		/// Fired by the trigger tile at (103, 38); switches the mission to finding the office key.
		/// </summary>
		public void OnUnlockCells(object sender, EventArgs args)
		{
			missionTextTitle		= "Find the office key";
			missionTextInventory	= missionTextTitle;

			// Remove event
			RemoveEventOnEnteredTile( EventNameUnlockCells );

			// Unlock the cells
			foreach (Entity entity in entityDoorCells)
			{
				// Each cell door is opened through the map, then the list is cleared so no door is
				// opened twice.
				map.OpenDoor( entity );
			}

			entityDoorCells.Clear();

			// Remove floating entity
			mapManager.RemoveFloatingEntity();
		}

		public override string MusicName()
		{
			return "ZodiacHQ_Ambient";
		}

		public override void Update(GameTime gameTime)
		{
			// No level-specific per-frame logic; this level reacts only through its event hooks.
			base.Update(gameTime);
		}

		public override void OnExitMapTiles(object sender, EventArgs args)
		{
			// Reaching the exit tiles takes the same path as a normal exit.
			OnExitMap();
		}

		// Player exiting map normally
		public override void OnExitMap()
		{
			// Sets the static Map.mapToLoad to the next map name; this method does nothing more.
			Map.mapToLoad = "Ch4Map3";
		}

	}
}
