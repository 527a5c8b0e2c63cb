/*
 * Runs the events of a subway map with three groups: police survivors under attack, one infected
 * entity, and scenery survivors who turn over time. The constructor sorts entities into these
 * groups by key or by name, and it sets their flags and infection timers. Talking to a police
 * survivor or to the infected entity grants supplies and sends them to the player's start tile.
 * OnChangeTile fades them out there and drops them from their group. OnKilledEntity prunes the
 * groups and calms the police once every attacker is dead. Opening the exit door queues the next
 * map.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using _Core;

namespace _Game
{
	public class DwMapEventManagerCh5Map3 : MapEventManager
	{
		Entity entityDoorExit;
		Entity entityInfected;
		List<Entity> entityListPoliceSurvivors = new List<Entity>();
		List<Entity> entityListPoliceSurvivorAttackers = new List<Entity>();
		List<Entity> entitySurvivors = new List<Entity>();

		public DwMapEventManagerCh5Map3(Map _map, Chapter _chapter) : base (_map, _chapter)
		{
			map.ActivateLightMask();

			entityDoorExit = GameBase.ptr.EntityManagerContainer.FromKey("entityDoorExit");
			entityDoorExit.Description = "PLATFORM 2";

			missionTextTitle = "Make your way to the next subway line";
			missionTextInventory = missionTextTitle;

			// police survivors
			foreach (Entity entity in GameBase.ptr.EntityManagerContainer[EntityManagerContainer.EntityManagerType.Ally])
			{
				// Ally entities whose name contains policeSurvivor wait idle for the player to
				// talk, and they are unaware of the player and not heading to an area point.
				if (entity.Name.Contains("policeSurvivor") == true)
				{
					entity.AIOrder = AIOrder.LookOutForPlayerInteraction;
					entity.Flags.Set(EntityFlag.Passive, false);
					entity.Flags.Set(EntityFlag.AwareOfPlayer, false);
					entity.Flags.Set(EntityFlag.AI_GoToAreaPoint, false);
					entity.Flags.Set(EntityFlag.Idle, true);
					entityListPoliceSurvivors.Add(entity);
				}
			}

			// attackers
			foreach (Entity entity in GameBase.ptr.EntityManagerContainer[EntityManagerContainer.EntityManagerType.Enemy])
			{
				// Only enemies whose name matches this are counted in the attacker wave that
				// OnKilledEntity tracks.
				if (entity.Name.Contains("zombiePoliceSurvivorAttacker") == true)
				{
					entityListPoliceSurvivorAttackers.Add(entity);
				}
			}

			// infected
			entityInfected = GameBase.ptr.EntityManagerContainer.FromKey("entityInfected");
			entityInfected.Flags.Set(EntityFlag.Passive, true);
			entityInfected.Flags.Set(EntityFlag.Sway, true);
			entityInfected.AwarenessComponentLookup.IsInfected = true;
			// The infected entity's 20000 countdown is longer than any scenery survivor's below.
			entityInfected.AwarenessComponentLookup.TimeUntilChangeIntoZombie = 20000;

			// scenery survivors
			GameBase.ptr.EntityManagerContainer[EntityManagerContainer.EntityManagerType.Ally].FromKey("entitySurvivor", entitySurvivors);
			foreach (Entity entity in entitySurvivors)
			{
				entity.Flags.Set(EntityFlag.AI_FaceRandomDirection, true);
				entity.Flags.Set(EntityFlag.Stagger, true);
				entity.Flags.Set(EntityFlag.Idle, true);
				entity.AIOrder = AIOrder.LookOutForPlayerInteraction;
				entity.AwarenessComponentLookup.IsInfected = true;
				// Each scenery survivor rolls its own countdown, so they turn at different times:
				// a roll of 7 gives 7000.
				entity.AwarenessComponentLookup.TimeUntilChangeIntoZombie = GameBase.ptr.Rand.GetInt(4, 11) * 1000; 
			}
		}

		/// <summary>
		/// Police survivors reaching the start tile are removed without returning, so the base
		/// handler still runs for them. The infected entity and scenery survivors return true and
		/// skip it.
		/// </summary>
		public override bool OnChangeTile(Entity entity)
		{
			// police survivors
			if (entityListPoliceSurvivors.Contains(entity) == true && entity.PositionTile == map.playerStartTile)
			{
				entity.FadeAndDie();
				entityListPoliceSurvivors.Remove(entity);
			}

			// infected
			if (entityInfected == entity && entityInfected.PositionTile == map.playerStartTile)
			{
				entityInfected.FadeAndDie();
				entityInfected = null;

				return true;
			}

			// scenery survivors
			if (entitySurvivors.Contains(entity) == true && entity.PositionTile == map.playerStartTile)
			{
				entity.FadeAndDie();
				entitySurvivors.Remove(entity);

				return true;
			}
						
			return base.OnChangeTile(entity);
		}

		public override void OnInteract(Entity entity)
		{
			base.OnInteract(entity);
		}

		public override void OnOpenDoor(Entity entity)
		{
			// Only the exit door is handled, and other doors trigger nothing here, not even the
			// base handler.
			if (entityDoorExit == entity)
			{
				OnExitMap();
			}
		}

		public override void OnKilledEntity(Entity entity)
		{
			if (entityListPoliceSurvivors.Contains(entity) == true)
			{
				entityListPoliceSurvivors.Remove(entity);
			}
			else if (entityListPoliceSurvivorAttackers.Contains(entity) == true)
			{
				entityListPoliceSurvivorAttackers.Remove(entity);

				// Once the last attacker dies, the police survivors still alive go passive and
				// face random directions.
				if (entityListPoliceSurvivorAttackers.Count == 0)
				{
					foreach (Entity policeSurvivor in entityListPoliceSurvivors)
					{
						policeSurvivor.Flags.Set(EntityFlag.Passive, true);
						policeSurvivor.Flags.Set(EntityFlag.AI_FaceRandomDirection, true);
					}
				}
			}
			else if(entityInfected == entity)
			{
				// Clearing the field stops later conversations and tile checks from matching the
				// dead entity.
				entityInfected = null;
			}

			base.OnKilledEntity(entity);
		}

		public override void OnStartConversation(Entity entity)
		{
			// police survivors
			if (entityListPoliceSurvivors.Contains(entity) == true)
			{
				conversation.Clear();
				conversation.Add(entity, "You showed up just in time, I thought those things were going to kill us!");
				conversation.Add(player, "We're looking for some missing soldiers. Have you seen any pass this way?");
				conversation.Add(entity, "Yes some soldiers passed this way not so long ago. They told us to wait here for reinforcements.");
				conversation.Add(player, "No-one else is coming, but if you head back towards the subway it's clear of enemies.");
				// The final line offers a choice: Take Ammo runs OnGiveAmmo, and Take Medpack runs
				// OnGiveHealth.
				conversation.Add(entity, "Thanks, I'm going to get away from here. I have some supplies, which do you need?", "Take Ammo", OnGiveAmmo, "Take Medpack", OnGiveHealth);
				// OnGiveAmmo also fills the third Start slot, so that path gives ammo rather than
				// the medpack.
				conversation.Start(entity, null, OnGiveAmmo);
			}
			// infected
			else if(entityInfected == entity)
			{
				conversation.Clear();
				conversation.Add(entity, "Thanks for curing me. Here, take this...");
				conversation.Start(entity, OnSpokenToInfected, OnSpokenToInfected);
			}
			else
			{
				base.OnStartConversation(entity);
			}
		}

		void OnSpokenToInfected(object sender, EventArgs e)
		{
			mapManager.OnPlayerFoundHealth();
			
			entityInfected.Flags.Set(EntityFlag.Passive, false);
			entityInfected.Flags.Set(EntityFlag.Sway, false);
			entityInfected.Flags.Set(EntityFlag.Idle, true);
			// Sends the cured entity to the start tile, where OnChangeTile fades it out.
			entityInfected.PositionToMoveTo = map.MapToWorld(map.playerStartTile);
		}

		void OnGiveAmmo(object sender, EventArgs e)
		{
			// The ammo choice gives three ammo pickups, while the medpack choice gives one health
			// pickup.
			for (int i = 0; i < 3; i++)
			{
				mapManager.OnPlayerReceivedAmmo();
			}

			OnSpokenToPoliceSurvivors();
		}

		public override void OnVaccinated(Entity entity)
		{
			if (entitySurvivors.Contains(entity) == true)
			{
				// Only vaccinated scenery survivors walk off, but the base handling still runs for
				// every entity.
				entity.PositionToMoveTo = map.MapToWorld(map.playerStartTile);
			}

			base.OnVaccinated(entity);			
		}

		void OnGiveHealth(object sender, EventArgs e)
		{
			mapManager.OnPlayerFoundHealth();
			OnSpokenToPoliceSurvivors();
		}

		void OnSpokenToPoliceSurvivors()
		{
			// Ends the conversation here, because both supply choices lead to this method.
			conversation.OnFinish(null, EventArgs.Empty);
			
			// Every police survivor still alive walks to the start tile for OnChangeTile to
			// remove, and the voice line plays once for each survivor in the loop.
			foreach (Entity policeSurvivor in entityListPoliceSurvivors)
			{
				policeSurvivor.Flags.Set(EntityFlag.Passive, false);
				policeSurvivor.SetAnimationUpperBody(AnimType.Idle);
				policeSurvivor.Flags.Set(EntityFlag.Sway, false);
				policeSurvivor.Flags.Set(EntityFlag.Idle, true);
				policeSurvivor.PositionToMoveTo = map.MapToWorld(map.playerStartTile);
				GameBase.ptr.AudioManager.PlayVoice("vo_player_Dw1_survivor_heading_to_safety_always_play");
			}
		}

		public override string MusicName()
		{
			return "ZodiacLabs_Ambient";
		}

		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);
		}

		public override void OnExitMap()
		{
			// Opening the exit door queues Ch5Map4.
			Map.mapToLoad = "Ch5Map4";
		}
	}
}
