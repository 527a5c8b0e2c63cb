/*
 * Scripts a map with only mission text, a music choice, a two-page computer panel and an exit
 * hook. The other overrides either hand off to MapEventManager or are empty. Leaving through the
 * exit tiles marks the chapter as completed rather than naming a next map.
 */
using Microsoft.Xna.Framework;
using _Core;
using System;
using System.Collections.Generic;

namespace _Game
{
	public class DwMapEventManagerCh8Map4 : MapEventManager
	{
		bool playCombatMusic;

		public DwMapEventManagerCh8Map4(Map _map, Chapter _chapter) : base(_map, _chapter)
		{
			missionTextTitle = "Find out what's going on";
			missionTextInventory = missionTextTitle;
		}

		public override bool OnChangeTile(Entity entity)
		{
			if (base.OnChangeTile(entity))
			{
				return true;
			}

			return false;
		}

		public override void OnInteract(Entity entity)
		{
			base.OnInteract(entity);
		}

		public override void OnOpenDoor(Entity entity)
		{
		}

		public override void OnStartConversation(Entity entity)
		{
		}

		public override void OnKilledEntity(Entity entity)
		{
			base.OnKilledEntity(entity);
		}

		public override string MusicName()
		{
			// Ambient while playCombatMusic is false, combat otherwise.
			if (playCombatMusic == false) return "ZodiacHolloman_Ambient";
			return "ZodiacHolloman_Combat";
		}

		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);
		}

		public void OnUseComputer1(object sender, EventArgs args)
		{
			List<string> titles = new List<string>();
			// Two empty titles, one for each page added below, keeping the lists aligned by index.
			titles.Add(string.Empty);
			titles.Add(string.Empty);

			List<string> pages = new List<string>();
			pages.Add("Psychiatrist case notes 1\n\nName : Dw1 Denton\nDescription : Caucasian female, aged 28 years.\nJoint American/British citizenship.\nCrime : homicide\nTrial verdict : death penalty by lethal injection");
			pages.Add("Summary\n\nMs Denton is a complex personality with borderline sociopathic tendencies and anger-management issues. A former alcoholic, Ms Denton murdered her partner as she claimed he was mistreating her son (although this was not proven in court). Her son has since been placed in the custody of his biological father.");

			// Titles and pages go to the panel as parallel lists.
			mapManager.AddComputerPanel(titles, pages);
		}

		public override void OnExitMapTiles(object sender, EventArgs args)
		{
			// Sets the chapter-completed marker as the next map instead of a map name.
			Map.mapToLoad = Map.ChapterCompleted;
		}
	}
}
