/*
 * Runs a base map as a chain of conversations: the pilot, then the commander, a zombie wave, the
 * commander again, and finally the patrol leader, whose conversation ends the chapter. Each
 * conversation's finish handler moves the story on. It changes the mission text, entity flags and
 * conversationStage, and moves the single visual indicator to whoever should be spoken to next.
 * Update drives the zombie wave with a random timer and a count of zombies left to spawn.
 * OnKilledEntity ends the wave once none are left to spawn and the enemy manager is empty.
 * playCombatMusic is set when the wave starts and cleared when it ends, and it picks the track
 * MusicName returns.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using _Core;

namespace _Game
{
	public class DwMapEventManagerCh4Map4 : MapEventManager
	{
		/// <summary>
		/// The constructor looks these entities up by key, except the patrol leader, which is
		/// created later. The pilot and commander fields are set to null when they leave or die, so
		/// comparisons against them no longer match.
		/// </summary>
		Entity entityPilot;
		Entity entityArmyCommander;
		/// <summary>
		/// The one indicator marker in use. Each step deletes it and sets it to null before a new
		/// one is made over the next person to speak to, so the branches that delete it expect one
		/// to exist.
		/// </summary>
		Entity entityVisualIndicator;
		Entity entityPatrolLeader;
		Entity entityDoctor;
		Entity entityDoor;

		/// <summary>
		/// Null until the commander's first conversation ends. Update only spawns while it is set,
		/// and sets it to null once the spawn count reaches zero.
		/// </summary>
		TimerRandom timeZombieSpawn;
		int numZombiesToSpawn;

		/// <summary>
		/// The pilot walks to this tile and vanishes there, and the patrol leader is later spawned
		/// on it.
		/// </summary>
		Point pilotEscapeTile = new Point(41, 20);

		enum ConversationArmyCommander {
			FirstMeeting,
			AfterZombieAttack,
			NothingLeftToSay,
			Max
		};
		/// <summary>
		/// Starts at FirstMeeting, the enum's default value. Max is set during the attack and has
		/// no case, so talking to the commander then falls through to the default line.
		/// </summary>
		ConversationArmyCommander conversationStage;
		bool playCombatMusic;

		/// <summary>
		/// Initializes a new instance of the <see cref="MapEventManager"/> class.
		/// </summary>
		/// <param name="_map">Map.</param>
		/// <param name="_chapter">Chapter.</param>
		public DwMapEventManagerCh4Map4(Map _map, Chapter _chapter)
		:base(_map, _chapter)
		{
			missionTextTitle = "Speak to the pilot";
			missionTextInventory = missionTextTitle;

			// Pans to the right edge at half the map's height. For a 40 by 30 tile map the target
			// is (39 * MapTileSize, 15 * MapTileSize).
			base.PanCameraToPosition(new Vector2((map.NumTilesX - 1) * Map.MapTileSize, 
				(map.NumTilesY / 2) * Map.MapTileSize));
			entityPilot = GameBase.ptr.EntityManagerContainer.FromKey("entityPilot");
			entityPilot.Flags.Set(EntityFlag.Visible, true);
			entityPilot.Flags.Set(EntityFlag.Input, true);
			entityPilot.Description = "PILOT";
			entityPilot.AwarenessComponentLookup.CanBeInfected = false;
			entityVisualIndicator = EntityFactory.CreateVisualIndicator(entityPilot);

			entityArmyCommander = GameBase.ptr.EntityManagerContainer.FromKey("entityArmyCommander");
			entityArmyCommander.Flags.Set(EntityFlag.Input, true);
			entityArmyCommander.Description = "CAPTAIN LOCKE";
			entityArmyCommander.AwarenessComponentLookup.CanBeInfected = false;

			entityDoor = GameBase.ptr.EntityManagerContainer.FromKey("lockedDoor");
			// The locked door rattles at random intervals bounded by 500 and 3000 until the wave
			// starts and StopVibrating is called.
			entityDoor.AddRandomVibration(500, 3000, "door_rattle_wood");

			entityDoctor = GameBase.ptr.EntityManagerContainer.FromKey("entityDoctor");
			entityDoctor.Flags.Set(EntityFlag.Visible, true);
			entityDoctor.Flags.Set(EntityFlag.Input, true);
			entityDoctor.Description = "MEDIC";

			// Every ally except the pilot and the commander is shown and handed to AI. The
			// commander stays hidden until the pilot conversation ends.
			foreach (Entity entity in GameBase.ptr.EntityManagerContainer[EntityManagerContainer.EntityManagerType.Ally]) {
				if (entity != entityPilot && entity != entityArmyCommander) {
					entity.Flags.Set(EntityFlag.Visible, true);
					entity.Flags.Set(EntityFlag.AI, true);
				}
			}
		}

		/// <summary>
		/// Called when changed tile.
		/// </summary>
		/// <param name="_entity">_entity.</param>
		public override bool OnChangeTile(Entity _entity)
		{			
			// OnSpokenToPilot sends the pilot walking to the escape tile. When it arrives it fades
			// out, and the field is cleared so later tile changes skip this test.
			if (entityPilot == _entity && _entity.PositionTile == pilotEscapeTile) {
				entityPilot.FadeAndDie();
				entityPilot = null;
			}

			return base.OnChangeTile(_entity);
		}


		public override void OnStartConversation(Entity _entity)
		{			
			if (entityPilot == _entity) {
				entityVisualIndicator.State.deleteMe(true);
				entityVisualIndicator = null;

				conversation.Clear();
				conversation.Add(_entity, "That looks like the base up ahead. I need to get back to my unit now, you should find the army commander.");
				conversation.Add(player, "Yes of course, thanks so much for your help. Be careful and look after yourself!");
				conversation.Add(_entity, "Same to you. Good luck, and I hope you find your son.");
 				conversation.Start(_entity, OnSpokenToPilot, OnSpokenToPilot);
			} else if (entityArmyCommander == _entity) {
				switch (conversationStage) {
 				case ConversationArmyCommander.FirstMeeting:
					entityVisualIndicator.State.deleteMe(true);
					entityVisualIndicator = null;

					conversation.Clear();
					// Each line in this conversation carries a voice clip key as its third
					// argument; the other conversations pass none.
					conversation.Add(player, "Are you the commander here?", "player_dw1_conversation_0");
					conversation.Add(_entity, "Yes, I'm the CO, name's Captain Locke. I'm surprised anyone is left alive out there.", "captain_locke_conversation_0");
					conversation.Add(player, "We were lucky I guess. You don't look like regular army...", "player_dw1_conversation_1");
					conversation.Add(_entity, "No, I'm special forces. I was assigned to this battalion as I have specialized training.", "captain_locke_conversation_1");
					conversation.Add(player, "Look, I need to get into the city. Can you help?", "player_dw1_conversation_2");
					conversation.Add(_entity, "Why? It's chaos in there. We've already had a patrol go missing.", "captain_locke_conversation_2");
					conversation.Add(player, "Look, you should know I am immune to the virus. I can help find your patrol but I need help.", "player_dw1_conversation_3");
					conversation.Add(_entity, "If you can immunize some of my men I will send them with you. I still think you are crazy...", "captain_locke_conversation_3");
					conversation.Add(_entity, "Hold on, I can hear gunfire ahead of us! Take this ammunition and help defend the base!", "captain_locke_conversation_4");
					// Ending this conversation starts the zombie wave.
					conversation.Start(_entity, OnSpokenToArmyCommander1, OnSpokenToArmyCommander1);
					break;
				case ConversationArmyCommander.AfterZombieAttack:
					conversation.Clear();
					conversation.Add(_entity, "That wasn't a big attack, we almost got overwhelmed a couple of hours ago...");
					conversation.Add(_entity, "I've thought about what you said. We can spare the men if you can immunize us");
					conversation.Add(player, "Ok I will leave a blood sample with one of your medics.");
					conversation.Add(_entity, "You can find a medic next to the field hospital tent.");
					conversation.Add(_entity, "I've given you a squad of my best men. Good luck finding my patrol.");
					conversation.Add(_entity, "I don't know why... but I have a feeling I'll see you again. Good luck, you'll need it!");
					conversation.Start(_entity, OnSpokenToArmyCommander2, OnSpokenToArmyCommander2);
					break;
				default:
					conversation.Clear();
					conversation.Add(_entity, "Go and speak to the patrol leader. Good luck, you'll need it!");
					conversation.Start(_entity);
					break;
 				}
			} else if (entityDoctor == _entity) {
				conversation.Clear();
				conversation.Add(_entity, "Thanks for coming by, we were looking for a decent blood sample.");
				conversation.Add(player, "No problem. Does this mean you can immunize everybody now?");
				conversation.Add(_entity, "I'm afraid it's not that easy. You can only be vaccinated and immunized after infection.");
				conversation.Add(_entity, "We're trying to produce as much vaccine as we can but it's a slow process.");
				conversation.Add(player, "There must be some way to stop the infection spreading!");
				conversation.Add(_entity, "Unfortunately it's very contagious, and of course the math is not on our side...");
				conversation.Add(_entity, "I have worked with viruses before, and this one is growing exponentially.");
				conversation.Add(_entity, "We have also started to get worrying reports of mutations amongst the victims.");
				conversation.Add(player, "There has to be a way of stopping it... There must be..." );
				conversation.Add(_entity, "We may be forced to go nuclear, I pray we don't have to face that choice.");
				conversation.Start(_entity, OnSpokenToDoctor);
			} else if (entityPatrolLeader == _entity) {
				entityVisualIndicator.State.deleteMe(true);
				entityVisualIndicator = null;

				conversation.Clear();
				// The first line gets a NEXT button whose handler hands over the M16 and then
				// advances, so the gun is given partway through the conversation.
				conversation.Add(_entity, "So you're here to help us find our missing patrol? I hope you know how to use an M16", "NEXT", OnGiveGunToPlayer);
				conversation.Add(player, "Don't worry about that. I also know the subway quite well so I'll stay in front to deal with any surprises");
				conversation.Add(_entity, "Ok we will come with you to the city, then you're on your own. Let's go before I change my mind!");
				// Ending this conversation leaves the map through OnExitMapTiles.
				conversation.Start(_entity, OnExitMapTiles, OnExitMapTiles);
			} else {
				if (entityPilot != _entity) {
					conversation.Clear();
					string text;
					// GetInt(6) chooses among six lines: cases 0 to 4 are listed and default
					// covers any other value.
					switch (GameBase.ptr.Rand.GetInt(6)) {
					case 0:
						text = "They just keep on coming... I can't see how we can last the night...";
						break;
					case 1:
						text = "We've already lost half our unit";
						break;
					case 2:
						text = "We've already expended thousands of rounds of ammunition. We can't hold out without more supplies...";
						break;
					case 3:
						text = "There are other bases set up around the city. We've already lost contact with one of them.";
						break;
					case 4:
						text = "We're trained to shoot at the body, but you need to get them in the head to be sure of a kill...";
						break;
					default:
						text = "Tanks and heavy guns are useless against these wave attacks";
						break;
					}
					conversation.Add(_entity, text);
					conversation.Start(_entity);
				}
			}
			
			base.OnStartConversation(_entity);
		}

		void OnSpokenToPilot(object sender, EventArgs e)
		{
			// The pilot is hidden, made untalkable and sent walking to the escape tile, where
			// OnChangeTile removes it.
			entityPilot.Flags.Set(EntityFlag.Awareness, true);
			entityPilot.Flags.Set(EntityFlag.Input, false);
			entityPilot.Flags.Set(EntityFlag.Visible, false);
			entityPilot.PositionToMoveTo = map.MapToWorld(pilotEscapeTile);
			// The indicator deleted when this conversation began is recreated over the commander,
			// who is shown only now.
			entityVisualIndicator = EntityFactory.CreateVisualIndicator(entityArmyCommander); 
			entityArmyCommander.Flags.Set(EntityFlag.Visible, true);
			missionTextTitle = "Speak to the army commander";
			missionTextInventory = missionTextTitle;
		}

		void OnSpokenToDoctor(object sender, EventArgs e)
		{
			entityDoctor.Flags.Set(EntityFlag.Input, false);
		}


		void OnSpokenToArmyCommander1(object sender, EventArgs e)
		{
			// Starts the wave: 100 zombies, at most one per firing of a TimerRandom built with
			// bounds 100 and 1000. Setting the stage to Max keeps the first-meeting branch from
			// running again.
			numZombiesToSpawn = 100;
			timeZombieSpawn = new TimerRandom(100, 1000);
			conversationStage = ConversationArmyCommander.Max;

			// All allies, the commander included, are hidden with AI on while the attack lasts.
			foreach (Entity entity in GameBase.ptr.EntityManagerContainer[EntityManagerContainer.EntityManagerType.Ally]) {
				entity.Flags.Set(EntityFlag.Visible, false);
				entity.Flags.Set(EntityFlag.AI, true);
			}

			missionTextTitle = "Survive the zombie attack (commander must survive)";
			missionTextInventory = missionTextTitle;
			playCombatMusic = true;
			entityDoor.StopVibrating();
			// The player is credited with seven ammo pickups in a row.
			for (int i = 0; i < 7; i++) {
				mapManager.OnPlayerReceivedAmmo();
			}
			// Forces a garbage collection here, before spawning begins.
			GC.Collect();
		}

		void OnSpokenToArmyCommander2(object sender, EventArgs e)
		{
			missionTextTitle = "Speak to the patrol leader";
			missionTextInventory = missionTextTitle;
			// NothingLeftToSay has no case, so any later talk with the commander uses the default
			// line.
			conversationStage = ConversationArmyCommander.NothingLeftToSay;
			// Removes the indicator that OnKilledEntity placed over the commander when the wave
			// ended.
			entityVisualIndicator.State.deleteMe(true);
			entityVisualIndicator = null;
			foreach (Entity entity in GameBase.ptr.EntityManagerContainer[EntityManagerContainer.EntityManagerType.Ally]) {
				entity.Flags.Set(EntityFlag.Visible, true);
				entity.Flags.Set(EntityFlag.AI, true);
				// Allies are shown again and keep their AI, but their Input flag is cleared.
				entity.Flags.Set(EntityFlag.Input, false);
			}
			CreatePatrolLeader();
		}

		void CreatePatrolLeader()
		{
			// The patrol leader appears on the pilot's escape tile with AI off and Input on, fades
			// in, and gets the indicator.
			entityPatrolLeader = EntityFactory.Create("ally_soldier_human", "ally_soldier_human", map.MapToWorld(pilotEscapeTile));
			entityPatrolLeader.Flags.Set(EntityFlag.Visible, true);
			entityPatrolLeader.Flags.Set(EntityFlag.AI, false);
			entityPatrolLeader.Flags.Set(EntityFlag.Input, true);
			entityPatrolLeader.FadeIn();
			entityPatrolLeader.State.canDraw(true);
			entityPatrolLeader.State.canUpdate(true);
			entityVisualIndicator = EntityFactory.CreateVisualIndicator(entityPatrolLeader);
		}

		void GiveGunToPlayer()
		{
			string gun = "weapon_m16";
			// Gives the M16 only when the player is not a weapon user or lacks that weapon. It
			// runs both from the NEXT button and on exit, and the second call does nothing for a
			// player who still has the gun.
			if (!player.IsWeaponUser() || !player.WeaponsComponentLookup.HasWeapon(gun)) {
				mapManager.OnPlayerReceivedWeapon(gun);
			} 
		}

		void OnGiveGunToPlayer(object sender, EventArgs e)
		{
			GiveGunToPlayer();
			conversation.NextText();
		}

		/// <summary>
		/// Open the door that has been frobbed...
		/// </summary>
		/// <param name="_entity">_entity.</param>
		public override void OnInteract(Entity _entity)
		{
			base.OnInteract(_entity);
		}

		/// <summary>
		/// Called when killed an entity.
		/// </summary>
		/// <param name="_entity">_entity.</param>
		public override void OnKilledEntity(Entity _entity)
		{
			// Losing the commander fails the objective, and the field is cleared.
			if (entityArmyCommander == _entity) {
				GameBase.ptr.MapManager.OnFailedObjective("Captain has died!", _entity.Position);
				entityArmyCommander = null;
			}

			// The wave ends when an enemy dies after all 100 have spawned and the enemy manager is
			// empty. For example, with numZombiesToSpawn at 0 and the count at 0, the commander
			// reappears, becomes talkable, and moves to stage AfterZombieAttack.
			if (_entity.IsEnemy() && numZombiesToSpawn < 1 && GameBase.ptr.EntityManagerContainer[EntityManagerContainer.EntityManagerType.Enemy].Count == 0) {
				entityArmyCommander.Flags.Set(EntityFlag.Visible, true);
				entityArmyCommander.Flags.Set(EntityFlag.Input, true);
				conversationStage = ConversationArmyCommander.AfterZombieAttack; 
				missionTextTitle = "Speak to the army commander";
				missionTextInventory = missionTextTitle;
				playCombatMusic = false;

				// Points the indicator at the commander for the second conversation.
				entityVisualIndicator = EntityFactory.CreateVisualIndicator(entityArmyCommander); 
			}
			base.OnKilledEntity(_entity);
		}

		/// <summary>
		/// returns a string of the music file to play
		/// </summary>
		public override string MusicName()
		{
			if (!playCombatMusic) {
				return "ZodiacHQ_Ambient";
			}
			return "ZodiacHQ_Combat";
		}


		/// <summary>
		/// Update the specified gameTime.
		/// </summary>
		/// <param name="gameTime">Game time.</param>
		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);

			if (timeZombieSpawn != null && timeZombieSpawn.Update(gameTime)) {
				// Spawning pauses while 100 or more enemies exist. That firing is skipped without
				// decrementing the count, so all 100 zombies still appear in the end.
				if (GameBase.ptr.EntityManagerContainer[EntityManagerContainer.EntityManagerType.Enemy].Count < 100) { 		
					// Zombies enter at column 1 on a row of 5 or more. With 30 rows, the row is 5
					// plus GetInt(25).
					EntityFactory.CreateZombie(Temp.Point(1, 5 + GameBase.ptr.Rand.GetInt(map.NumTilesY - 5)), 7);
					numZombiesToSpawn--;
					if (numZombiesToSpawn < 1) {
						timeZombieSpawn = null;
					}
				}
			}
		}

		public override void OnExitMapTiles(object sender, EventArgs args)
		{
			// Runs when the patrol leader's conversation ends, and gives the gun again before
			// leaving.
			GiveGunToPlayer();
			OnExitMap();
		}

		/// <summary>
		/// Called when exiting map.
		/// </summary>
		public override void OnExitMap()
		{
			// Marks the chapter as complete instead of naming a next map.
			Map.mapToLoad = Map.ChapterCompleted;
		}
	}
}
