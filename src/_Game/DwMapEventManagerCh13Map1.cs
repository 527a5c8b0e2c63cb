using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using _Core;

namespace _Game
{
	public class DwMapEventManagerCh13Map1 : MapEventManager
	{
		private bool playCombatMusic;

		/// <summary>
		/// Initializes a new instance of the <see cref="MapEventManager"/> class.
		/// </summary>
		/// <param name="_map">Map.</param>
		/// <param name="_chapter">Chapter.</param>
		public DwMapEventManagerCh13Map1(Map _map, Chapter _chapter)
		:base(_map, _chapter)
		{
			missionTextTitle = "Find out what's going on";
			// The inventory shows the same mission text as the title, so changing the title
			// changes both.
			missionTextInventory = missionTextTitle;
		}

		/// <summary>
		/// Called when changed tile.
		/// </summary>
		/// <param name="_entity">_entity.</param>
		public override bool OnChangeTile(Entity _entity)
		{
			// The base handler runs first; if it returns true, this map adds nothing and passes
			// true on.
			if (base.OnChangeTile(_entity)) {
				return true;
			}
			
			// Players and other entities both return false here, so only the base handler can
			// report a tile change as handled.
			if (_entity.IsPlayer()) {
				return false;
			}
			return false;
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
		/// Called when a door has been opened.
		/// </summary>
		/// <param name="_entity">_entity.</param>
		public override void OnOpenDoor(Entity _entity)
		{

		}


		public override void OnStartConversation(Entity _entity)
		{
		}

		/// <summary>
		/// Called when killed an entity.
		/// </summary>
		/// <param name="_entity">_entity.</param>
		public override void OnKilledEntity(Entity _entity)
		{
			base.OnKilledEntity(_entity);
		}

		/// <summary>
		/// returns a string of the music file to play
		/// </summary>
		public override string MusicName()
		{
			// The ambient track plays unless playCombatMusic is set.
			if (!playCombatMusic) {
				return "ZodiacHolloman_Ambient";
			}
			return "ZodiacHolloman_Combat";
		}


		/// <summary>
		/// Update the specified gameTime.
		/// </summary>
		/// <param name="gameTime">Game time.</param>
		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);
		}


		/// <summary>
		/// On showing the Computer...
		/// </summary>
		public void OnUseComputer1(object sender, EventArgs args)
		{
			List<string> headers = new List<string>();
			// One empty header for each of the two panelText entries added below.
			headers.Add(string.Empty);
			headers.Add(string.Empty);
			List<string> panelText = new List<string>();
			panelText.Add("Psychiatrist case notes 1\n" +
				"\n" +
				"Name : Dw1 Denton\n" + 
				"Description : Caucasian female, aged 28 years.\n" + 
				"Joint American/British citizenship.\n" +
				"Crime : homicide\n" +
				"Trial verdict : death penalty by lethal injection");
			panelText.Add("Summary\n" +
				"\n" +
				"Ms Denton is a complex personality with borderline sociopathic tendencies and anger-management issues. A former alcoholic, " +
				"Ms Denton murdered her partner as she claimed he was mistreating her son (although this was not proven in court). " +
				"Her son has since been placed in the custody of his biological father.");

			mapManager.AddComputerPanel(headers, panelText);
		}

		public override void OnExitMapTiles(object sender, EventArgs args)
		{
			// Leaving through the exit tiles sets Ch13Map2 as the next map. The base handler is
			// not called.
			Map.mapToLoad = "Ch13Map2";
		}
	}
}
