/*
 * Scripts a university map driven by dialogue and one key. Survivors whose names end in a digit
 * get lines chosen by that digit. The police captain, digit 0, hands over a key and ammunition on
 * the first meeting, and opening the student accommodation door afterwards ends the map. The
 * constructor registers three TV tile events and a computer event, labels three doors and two
 * survivors, and makes every entity matching the survivor name prefix speakable and tile-checking.
 * The ConversationSurvivor field records whether the captain's first meeting has happened;
 * OnSurvivorFirstMeetingEnd moves it on, which changes the captain's later line and the mission
 * text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using _Core;

namespace _Game
{
  public class DwMapEventManagerCh7Map4 : MapEventManager
  {
    // constants
    private const String entitySurvivorCanTalkToName = "entitySurvivorCanTalkTo_";
    /// <summary>
    /// Item id used to add the key to the player's items and to remove it when the door opens.
    /// </summary>
    private const String keyToStudentAccommodationName = "keyToStudentAccommodationName";

    // objects
    private Entity entityDoorTeachingBlock;
    /// <summary>
    /// Opening this door ends the map; see OnOpenDoor.
    /// </summary>
    private Entity entityDoorStudentAccommodationBlock;
    private Entity entityDoorSportsFields;
    private Entity entityPoliceCaptain;
    /// <summary>
    /// Marker over the captain, faded out and nulled during the first meeting.
    /// </summary>
    private Entity entityVisualIndicator;

    /// <summary>
    /// Starts at FirstMeeting, the enum's default value of 0.
    /// </summary>
    private ConversationSurvivor conversationSurvivor;

    public DwMapEventManagerCh7Map4(Map _map, Chapter _chapter) : base(_map, _chapter)
    {
      missionTextTitle = missionTextInventory = "Speak to the police captain";

      // interactive stuff
      List<Point> event_tiles = new List<Point>();
      event_tiles.Clear();
      event_tiles.Add(Temp.Point(30, 12));
      // Each event uses one tile; the shared list is cleared before each registration.
      AddEventOnEnteredTile("tv1", "WATCH TV", OnWatchTv1, event_tiles);

      event_tiles.Clear();
      event_tiles.Add(Temp.Point(23, 12));
      AddEventOnEnteredTile("tv2", "WATCH TV", OnWatchTv2, event_tiles);

      event_tiles.Clear();
      event_tiles.Add(Temp.Point(62, 9));
      AddEventOnEnteredTile("tv3", "WATCH TV", OnWatchTv3, event_tiles);

      event_tiles.Clear();
      event_tiles.Add(Temp.Point(27, 28));
      AddEventOnEnteredTile("computer", "USE COMPUTER", OnUseComputer, event_tiles);

      // block door
      entityDoorTeachingBlock = GameBase.ptr.EntityManagerContainer.FromKey("entityDoorTeachingBlock");
      entityDoorTeachingBlock.Flags.Set(EntityFlag.CANT_INTERACT, false);
      entityDoorTeachingBlock.Description = "LECTURE THEATRES";

      entityDoorStudentAccommodationBlock = GameBase.ptr.EntityManagerContainer.FromKey("entityDoorStudentAccommodationBlock");
      entityDoorStudentAccommodationBlock.Flags.Set(EntityFlag.CANT_INTERACT, false);
      entityDoorStudentAccommodationBlock.Description = "STUDENT ACCOMMODATION";

      entityDoorSportsFields = GameBase.ptr.EntityManagerContainer.FromKey("entityDoorSportsFields");
      entityDoorSportsFields.Flags.Set(EntityFlag.CANT_INTERACT, false);
      entityDoorSportsFields.Description = "SPORTS FIELDS";

      // captain
      entityPoliceCaptain = GameBase.ptr.EntityManagerContainer.FromKey("entitySurvivorCanTalkTo_0");
      entityPoliceCaptain.Description = "POLICE CAPTAIN";
      entityVisualIndicator = EntityFactory.CreateVisualIndicator(entityPoliceCaptain);

      // janitor
      GameBase.ptr.EntityManagerContainer.FromKey("entitySurvivorCanTalkTo_1").Description = "JANITOR";

      // Change all the flags for entitySurvivorCanTalkToName thingies
      List<Entity> entities_SurvivorCanTalkTo = new List<Entity>();
      // Fills the list with every entity whose key contains the survivor prefix.
      GameBase.ptr.EntityManagerContainer[(int)EntityManagerType.ENTITIES].ContainsKey(entitySurvivorCanTalkToName, entities_SurvivorCanTalkTo);
      foreach(Entity entity in entities_SurvivorCanTalkTo)
      {
        entity.Flags.Set(EntityFlag.SPEAKABLE, true);
        entity.Flags.Set(EntityFlag.CHECK_MAP_TILES, true);
      }
    }

    #region overrides

    public override bool OnChangeTile(Entity entity)
    {
      return base.OnChangeTile(entity);
    }
    public override void OnInteract(Entity entity)
    {
      base.OnInteract(entity);
    }
    public override void OnKilledEntity(Entity entity)
    {
      base.OnKilledEntity(entity);
    }

    public override String MusicName()
    {
      return "ZodiacHolloman_Conversation";
    }

    public override void OnStartConversation(Entity entity)
    {
      int _index = 10; // random out of range thing
      // Reads only the last character of the name. "entitySurvivorCanTalkTo_3" gives 3; a name
      // ending in a letter fails to parse, so no survivor dialogue is added. A two-digit suffix
      // such as _12 gives 2.
      Boolean result = Int32.TryParse(entity.Name[entity.Name.Length - 1].ToString(), out _index);
      if(result)
      {
        // survivor
        conversation.Clear();

        switch (_index)
        {
          case 0: // captain
            // Only the first talk with the captain plays the full briefing; after that a single
            // reminder line is used.
            if(conversationSurvivor == ConversationSurvivor.FirstMeeting)
            {
              entityVisualIndicator.FadeAndDie();
              entityVisualIndicator = null;

              conversation.Add(entity, "I am amazed to see that you're still alive...");
              conversation.Add(player, "I told you I would be back. Listen, I've managed to activate the generator. Can you send a distress call?");
              conversation.Add(entity, "What? Oh, er, yes. Yes, we can contact the army from here. However we may not have much time.");
              conversation.Add(entity, "More of the undead have been seen coming this way. We think they will get here in a few minutes.");
              conversation.Add(entity, "We won't be able to hold them this time. We just don't have enough ammunition left.");
              conversation.Add(player, "The army should be able to get a chopper here in that time. Get everyone ready to leave, I'll be back soon.");
              conversation.Add(entity, "Where are you going? If you aren't back in time we might have to evacuate without you...");
              conversation.Add(player, "I'm going to the student accommodation block to look for my son. If I'm not back in time, leave without me.");
              conversation.Add(entity, "Ok we will hold them off as long as we can! Take this key and ammunition, and thanks for helping us.");
              // OnSurvivorFirstMeetingEnd is passed as both callbacks, so the key and ammunition
              // are granted however the conversation ends.
              conversation.Start(entity, OnSurvivorFirstMeetingEnd, OnSurvivorFirstMeetingEnd);
            }
            else
            {
              conversation.Add(entity, "You had better get moving if you want to find your son, we don't have much time left...");
              conversation.Start(entity);
            }
            break;
          case 1: // janitor
            conversation.Add(entity, "You did well to do what you did. I can't tell you how grateful we all are...");
            conversation.Start(entity);
            break;
          case 2:
            conversation.Add(entity, "Thank you for helping us. I only hope the army gets here before the zombies do.");
            conversation.Start(entity);
            break;

          #region randoms

          case 3:
            conversation.Add(entity, "There's someone coming to rescue us? Can it be real?");
            conversation.Start(entity);
            break;
          case 4:
            conversation.Add(entity, "I hope the helicopter can get here in time. We are all so frightened...");
            conversation.Start(entity);
            break;
          case 5:
            conversation.Add(entity, "My partner still hasn't come back...");
            conversation.Start(entity);
            break;
          case 6:
            conversation.Add(entity, "We were lucky to have police here when the outbreak came.");
            conversation.Start(entity);
            break;
          case 7:
            conversation.Add(entity, "This is all just a nightmare, isn't it? Will I wake up soon? Please can I wake up soon...");
            conversation.Start(entity);
            break;
          // Covers digits 8 and 9.
          default:
            conversation.Add(entity, "There are so few of us left, I only hope we can get out of here alive.");
            conversation.Start(entity);
            break;

          #endregion
        }
      }

      // The base handler runs for every entity, whether it is a survivor or not.
      base.OnStartConversation(entity);
    }

    public void OnSurvivorFirstMeetingEnd(object sender, EventArgs args)
    {
      missionTextTitle = missionTextInventory = "Head to the student accommodation block";
      // Moving past FirstMeeting makes the captain use the reminder line from now on.
      conversationSurvivor = ConversationSurvivor.Max;

      String key = "Key to student accommodation";
      player.ItemCarrierComponentLookup.Add(keyToStudentAccommodationName, "Key", key, "ui_icon_key");
      // Set true once the key is handed over, matching how the Ch4 script flags doors it opens.
      entityDoorStudentAccommodationBlock.Flags.Set(EntityFlag.CANT_INTERACT, true);
      mapManager.OnPlayerReceivedKey(key);

      // Triggers the ammunition pickup seven times.
      for(int i = 0; i < 7; i ++)
      {
        mapManager.OnPlayerReceivedAmmo();
      }
    }

    public override void OnOpenDoor(Entity entity)
    {
      if (entityDoorStudentAccommodationBlock == entity)
      {
        // The key is taken away before the map changes.
        player.ItemCarrierComponentLookup.Remove(keyToStudentAccommodationName);
        OnExitMap();
      }

      base.OnOpenDoor(entity);
    }

    public void OnWatchTv1(Object sender, EventArgs args)
    {
      mapManager.AddTvPanel("textures/panels/tv_news_1", "Although the city has been declared a disaster zone by the army, there are reports of survivors at the university...");
    }

    public void OnWatchTv2(Object sender, EventArgs args)
    {
      mapManager.AddTvPanel("textures/panels/tv_military", "Civilians are advised to stay indoors. Do not leave your homes or offices. Do not open the door for anyone. We are bringing the situation under control.");
    }

    public void OnWatchTv3(Object sender, EventArgs args)
    {
      List<String> lines = new List<string>();
      lines.Add("Wail, for the day of the Lord is near; as destruction from the Almighty it will come!");
      lines.Add("For then there will be great tribulation, such as has not been from the beginning of the world until now, no, and never will be.");
      lines.Add("They will make war on the Lamb, and the Lamb will conquer them, for he is Lord of lords and King of kings, and those with him are called and chosen and faithful.");
      lines.Add("And the great dragon was thrown down, that ancient serpent, who is called the devil and Satan, the deceiver of the whole world, he was thrown down to the earth, and his angels were thrown down with him.");
      lines.Add("That day is the day of the Lord God of hosts, a day of vengeance, to avenge himself on his foes. The sword shall devour and be sated and drink its fill of their blood.");

      mapManager.AddTvPanel("textures/panels/tv_religious", lines);
    }

    public void OnUseComputer(Object sender, EventArgs args)
    {
      List<String> lines = new List<string>();
      lines.Add("placeholder");

      List<String> textures = new List<string>();
      textures.Add("");

      // Shows an information panel from two parallel lists, one texture entry and one text line.
      mapManager.AddInformationPanel(textures, lines);
    }

    public override void Update(GameTime gameTime)
    {
      base.Update(gameTime);
    }
    /// <summary>
    /// Does nothing, so stepping on exit tiles doesn't change the map; OnOpenDoor calls OnExitMap
    /// instead.
    /// </summary>
    public override void OnExitMapTiles(Object sender, EventArgs args)
    {
    }
    public override void OnExitMap()
    {
      // Sets the map to load next.
      Map.mapToLoad = "Ch7Map5";
    }

    #endregion

    /// <summary>
    /// Progress of the captain conversation: FirstMeeting before the briefing, Max after it.
    /// </summary>
    private enum ConversationSurvivor
    {
      FirstMeeting = 0,
      Max = 1,
    }
  }
}
