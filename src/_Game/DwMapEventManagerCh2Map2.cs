/*
 * Runs the scripted events of a tunnel map that holds one civilian. The constructor sets up
 * lighting, the exit strip and the civilian. Talking to her grants health and ammo and sends her
 * walking to the player's start tile. OnChangeTile removes her there. Using a vehicle hands over
 * the silencer while the player lacks it.
 */
using System;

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
	public class DwMapEventManagerCh2Map2 : MapEventManager
	{
		Entity entityCivilian;

		public DwMapEventManagerCh2Map2(Map _map, Chapter _chapter) : base (_map, _chapter)
		{
			map.ActivateLightMask();

			mapManager.AllCorpsesAreInteractive = true;

			// Fills exitTiles with the points of a 16 by 2 tile strip starting at tile (0, 0).
			SpatialHelper.RectangleAsPoints(new Rectangle(0, 0, 16, 2), exitTiles);

			missionTextTitle = "Get through the tunnel";
			missionTextInventory = missionTextTitle;

			entityCivilian = GameBase.ptr.EntityManagerContainer.FromKey("civilian");
			// She stays passive and swaying until spoken to; OnSpokenToCivilian turns both flags
			// off.
			entityCivilian.Flags.Set(EntityFlag.Passive, true);
			entityCivilian.Flags.Set(EntityFlag.Sway, true);
			entityCivilian.Description = "SOPHIA";
		}

		/// <summary>
		/// Returning true skips the base handling for her arrival; the field is cleared so later
		/// tile changes no longer match her.
		/// </summary>
		public override bool OnChangeTile(Entity entity)
		{
			// civilian
			if (entity == entityCivilian && entityCivilian.PositionTile == map.playerStartTile)
			{
				entityCivilian.FadeAndDie();
				entityCivilian = null;

				return true;
			}
			
			return base.OnChangeTile(entity);
		}

		public override void OnInteract(Entity entity)
		{
			// Only while the carrier lookup has no item_silencer key does a vehicle give the
			// silencer and leave the interaction manager; every other case goes to the base.
			if (entity.IsVehicle() && player.ItemCarrierComponentLookup.ContainsKey("item_silencer") == false)
			{
				base.OnReceivedSilencer();
				base.RemoveEntityFromInteractionManager(entity);
			}
			else
			{
				base.OnInteract(entity);
			}
		}

		public override void OnStartConversation(Entity entity)
		{
			portraitManager.Add(entity);

			conversation.Clear();
			conversation.Add(entity, "Thank god! I've been hiding here from those things for hours!");
			conversation.Add(player, "What happened here? Where are all the people?");
			conversation.Add(entity, "I don't know. I was stuck in a traffic jam when I started hearing shouting from the road up ahead.");
			conversation.Add(entity, "I hid under the car. There was screaming and shouting that went on for ages. After a while it died down.");
			conversation.Add(entity, "I looked out and the place was full of those things. How did you get here? Is there a safe way out?");
			conversation.Add(player, "Yes you can go back from where I came from, it's clear now.");
			conversation.Add(entity, "Thankyou so much! Before I go; I was looking in the other cars for something useful and found these...");
			// The same handler fills both callback slots, so either path ends in the reward and
			// the walk-off.
			conversation.Start(entity, OnSpokenToCivilian, OnSpokenToCivilian);
		}


		void OnSpokenToCivilian(object sender, EventArgs e)
		{
			mapManager.OnPlayerFoundHealth();
			mapManager.OnPlayerReceivedAmmo();
			// Walking to the start tile is what lets OnChangeTile remove her on arrival.
			entityCivilian.PositionToMoveTo = map.MapToWorld(map.playerStartTile);

			entityCivilian.Flags.Set(EntityFlag.Sway, false);
			entityCivilian.Flags.Set(EntityFlag.Idle, true);
			entityCivilian.Flags.Set(EntityFlag.Passive, false);
		}

		public override string MusicName()
		{
			return "ZodiacLabs_Ambient";
		}


		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);
		}

		public override Vector2 CameraPosition()
		{
			// Aims one tile above the player: a player at (100, 200) gives (100, 200 -
			// MapTileSize).
			return Temp.Vector2(player.Position.X, player.Position.Y - Map.MapTileSize);
		}

		public override void OnExitMapTiles(object sender, EventArgs args)
		{
			OnExitMap();
		}

		public override void OnExitMap()
		{
			Map.mapToLoad = "Ch2Map3";
		}
	}
}
