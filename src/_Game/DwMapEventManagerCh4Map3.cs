/*
 * Scripts a map where the player escorts a pilot east. Walking past tile column 76 opens rattling
 * doors and starts a timed wave of 30 zombies. A countdown during that wave brings three allied
 * soldiers in through a door, and ending the wave lets the player talk to them. The constructor
 * looks up keyed entities and registers a computer event; OnChangeTile starts the attack, Update
 * drives the spawn timer and both countdowns, and OnKilledEntity tracks losses and failures.
 * Talking to a soldier adds exit tiles that the soldiers and pilot walk to before fading out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using _Core;

namespace _Game
{
  public class DwMapEventManagerCh4Map3 : MapEventManager
  {
    // objects
    private List<Point> spawnTiles = new List<Point>();

    /// <summary>
    /// Filled by key in the constructor; emptied after the first survivor conversation, so that
    /// dialogue plays once.
    /// </summary>
    private List<Entity> entitySurvivors = new List<Entity>();
    /// <summary>
    /// Zombies created by Update and removed as they die; the attack ends when this is empty and
    /// none are left to spawn.
    /// </summary>
    private List<Entity> spawnedZombies = new List<Entity>();
    /// <summary>
    /// Soldiers created when the ally countdown expires. A soldier is removed when it dies or
    /// reaches an exit, and losing the last one through a death fails the mission.
    /// </summary>
    private List<Entity> spawnedAllies = new List<Entity>();
    /// <summary>
    /// Doors found by key and opened when the attack starts; the list is emptied right after.
    /// </summary>
    private List<Entity> doorsToUnlock = new List<Entity>();
    
    /// <summary>
    /// Set to null when the pilot dies or reaches an exit tile.
    /// </summary>
    private Entity entityPilot;
    /// <summary>
    /// Door the soldiers come through; it is opened once and then set to null.
    /// </summary>
    private Entity entityDoorAllySpawn;

    /// <summary>
    /// Null until the attack starts and null again once the last zombie has spawned. Besides timing
    /// spawns, its non-null state gates the ally countdown in Update.
    /// </summary>
    private TimerRandom timeZombieSpawn;

    // variables
    private Boolean triggeredZombieSpawn;
    /// <summary>
    /// Zombies still to be created; set to 30 when the attack triggers.
    /// </summary>
    private Int32 numZombiesToSpawn;
    /// <summary>
    /// Milliseconds, reduced in Update only while timeZombieSpawn is non-null; once it reaches zero
    /// or below, the soldiers spawn and the block never runs again.
    /// </summary>
    private Int32 timeUntilAlliesArrive = 7000; // the zombies need to attack for this much time before the soldiers arrive
    /// <summary>
    /// -1 means inactive. Update sets it to 5000 after the last spawn and calls
    /// OnZombieAttackFinish when it runs out; that method resets it to -1, so killing every zombie
    /// first cancels the countdown.
    /// </summary>
    private Int32 timeUntilCanTalkToSoldiers = -1;

    /// <summary>
    /// Set to true when the attack starts and never reset; MusicName reads it.
    /// </summary>
    private Boolean playCombatMusic;

    public DwMapEventManagerCh4Map3(Map _map, Chapter _chapter) : base(_map, _chapter)
    {
      missionTextTitle = missionTextInventory = "Head east towards the army base (pilot must survive)";

      // interactive stuff
      spawnTiles.Add(new Point(73, 21));
      spawnTiles.Add(new Point(73, 8));
      spawnTiles.Add(new Point(70, 10));
      spawnTiles.Add(new Point(70, 19));

      List<Point> event_computer_tiles = new List<Point>();
      event_computer_tiles.Clear();
      event_computer_tiles.Add(Temp.Point(2, 3));
      // Entering tile (2,3) offers USE COMPUTER and calls OnUseComputer.
      AddEventOnEnteredTile("computer", "USE COMPUTER", OnUseComputer, event_computer_tiles);

      entityDoorAllySpawn = GameBase.ptr.EntityManagerContainer.FromKey("entityDoorAllySpawn");
      // Set true just before the script opens this door in Update, the same treatment the zombie
      // doors get.
      entityDoorAllySpawn.Flags.Set(EntityFlag.CANT_INTERACT, false);

      entityPilot = GameBase.ptr.EntityManagerContainer.FromKey("entityPilot");
      entityPilot.Flags.Set(EntityFlag.VIEWABLE, true);
      entityPilot.Flags.Set(EntityFlag.SYNCHRONISED_WITH_MAP, true);
      entityPilot.AIOrder = AIOrder.ORDER_NONE;
      entityPilot.Description = "PILOT";
      // Keeps the pilot out of infection, so only its death reaches the failure branch in
      // OnKilledEntity.
      entityPilot.AwarenessComponentLookup.CanBeInfected = false;

      // Collects every door with this key into doorsToUnlock.
      GameBase.ptr.EntityManagerContainer[(int)EntityManagerType.DOORS].FromKey("zombieSpawndoorToOpen", doorsToUnlock);
      foreach (Entity door in doorsToUnlock)
      {
        door.Flags.Set(EntityFlag.CANT_INTERACT, false);
        door.AddRandomVibration(500, 3000, "door_rattle_wood"); // shake the door
      }

      GameBase.ptr.EntityManagerContainer[(int)EntityManagerType.ENTITIES].FromKey("entitySurvivors", entitySurvivors);
      foreach (Entity survivor in entitySurvivors)
      {
        // Survivors must be speakable for OnStartConversation to be reached for them.
        survivor.Flags.Set(EntityFlag.CHECK_MAP_TILES, true);
        survivor.Flags.Set(EntityFlag.SPEAKABLE, true);
      }
    }

    #region overrides

    public override bool OnChangeTile(Entity entity)
    {
      if (player == entity)
      {
        // check if we have done all our stuff
        if (!triggeredZombieSpawn && player.PositionTile.X > 76)
        {
          // spawn zombies
          triggeredZombieSpawn = true;
          numZombiesToSpawn = 30;
          // Update polls this timer; each time it fires, at most one zombie is created.
          timeZombieSpawn = new TimerRandom(250, 2000);

          foreach (Entity door in doorsToUnlock)
          {
            door.Flags.Set(EntityFlag.CANT_INTERACT, true);
            map.OpenDoor(door);
          }

          doorsToUnlock.Clear(); // we are gonna destroy these anyways

          missionTextTitle = missionTextInventory = "Survive the attack";
          playCombatMusic = true;

          // trigger GC to avoid a big delay later on
          GC.Collect();
        }
      }
      else if (entity.IsAlly() && exitTiles.Contains(entity.PositionTile))
      {
        // the only entities that can get to the exit are allies
        if (entityPilot == entity)
        {
          // Clearing the field stops OnKilledEntity from treating the pilot's later removal as a
          // mission failure.
          entityPilot = null;
        }
        else
        {
          // remove the ally from this map
          spawnedAllies.Remove(entity);
        }

        // Fade!
        entity.FadeAndDie();
      }

      return base.OnChangeTile(entity);
    }

    public override void OnStartConversation(Entity entity)
    {
      // Soldier dialogue. OnSpokenToSoldier is passed for both callbacks, so either way the
      // conversation ends, the soldiers head for the exit.
      if(spawnedAllies.Contains(entity))
      {
        conversation.Clear();

        conversation.Add(entity, "You're lucky we turned up when we did");
        conversation.Add(player, "Thank you. Can you take us to the army base near here?");
        conversation.Add(entity, "Sure, come this way...");
        conversation.Start(entity, OnSpokenToSoldier, OnSpokenToSoldier);
      }
      else if(entitySurvivors.Contains(entity))
      {

        // Every survivor becomes unspeakable and the list is cleared, so later talks with
        // survivors match neither branch.
        foreach (Entity ent in entitySurvivors)
        {
          ent.Flags.Set(EntityFlag.SPEAKABLE, false);
        }

        entitySurvivors.Clear();

        conversation.Clear();

        conversation.Add(entity, "We were about to shoot, we though you were one of those things");
        conversation.Add(player, "There are plenty of them out there. Is there an army base near here?");
        conversation.Add(entity, "The army was here about an hour ago but I think they got pushed back");
        conversation.Add(entity, "We're staying put until we know it's safe...");
        conversation.Start(entity);
      }

      base.OnStartConversation(entity);
    }

    public void OnUseComputer(Object sender, EventArgs args)
    {
      mapManager.AddEmailPanel("To : C. Brewsher\nFrom : S. Bristow\n\nI don't know how things are over there but I can tell you that everything is going to hell here! There are weirdos all over the place attacking people and I am hearing lots of gunfure. I will try to get away if I can. If I were you I'd do the same, bro!");
    }

    private void OnSpokenToSoldier(Object sender, EventArgs e)
    {
      // the soldiers move away now
      exitTiles.Add(new Point(83, 13));
      // The three exit tiles form a vertical strip at column 83.
      exitTiles.Add(new Point(83, 14));
      exitTiles.Add(new Point(83, 15));

      foreach (Entity ent in spawnedAllies)
      {
        ent.AIOrder = AIOrder.ORDER_MOVETO;
        ent.Flags.Set(EntityFlag.SPEAKABLE, false);
        ent.Flags.Set(EntityFlag.VIEWABLE, false);
        ent.Flags.Set(EntityFlag.CHECK_MAP_TILES, false);
        // All movers aim at index 1 of exitTiles. When the list was empty before the adds above,
        // that is (83,14), the middle tile.
        ent.PositionToMoveTo = map.MapToWorld(exitTiles[1]);
      }

      entityPilot.AIOrder = AIOrder.ORDER_MOVETO;
      entityPilot.PositionToMoveTo = map.MapToWorld(exitTiles[1]);
      missionTextTitle = missionTextInventory = "Follow the soldiers to the base";
    }

    public override void OnInteract(Entity entity)
    {
      base.OnInteract(entity);
    }

    public override void OnKilledEntity(Entity entity)
    {
      // The pilot dying fails the mission; the field is then nulled so the check can't match
      // again.
      if (entityPilot == entity)
      {
        // mission is failed!
        GameBase.ptr.MapManager.OnFailedObjective("Pilot has died!", entityPilot.Position);
        portraitManager.Remove(entityPilot);
        entityPilot = null;
      }
      else if (spawnedZombies.Contains(entity))
      {
        spawnedZombies.Remove(entity);

        // Ends the attack only when no spawned zombie is alive and none remain to spawn. For
        // example, once all 30 have spawned, the 30th kill triggers it.
        if (spawnedZombies.Count == 0 && numZombiesToSpawn < 1)
        {
          OnZombieAttackFinish();
        }
      }
      else if (spawnedAllies.Contains(entity))
      {
        spawnedAllies.Remove(entity);

        // Losing the last soldier fails the mission.
        if (spawnedAllies.Count == 0)
        {
          // mission is failed!
          GameBase.ptr.MapManager.OnFailedObjective("Soldiers have died!", entity.Position);
        }
      }

      base.OnKilledEntity(entity);
    }

    /// <summary>
    /// Makes the soldiers speakable and viewable again after OnSpokenToSoldier-style hiding, and
    /// tells the player to talk to them.
    /// </summary>
    private void OnZombieAttackFinish()
    {
      foreach(Entity soldier in spawnedAllies)
      {
        soldier.Flags.Set(EntityFlag.CHECK_MAP_TILES, true);
        soldier.Flags.Set(EntityFlag.SPEAKABLE, true);
        soldier.Flags.Set(EntityFlag.VIEWABLE, true);
      }

      missionTextTitle = missionTextInventory = "Speak to one of the soldiers";
      // Cancels the post-spawn countdown, so a later timer expiry can't repeat this.
      timeUntilCanTalkToSoldiers = -1;
    }

    public override String MusicName()
    {
      if(!playCombatMusic)
      {
        return "ZodiacHQ_Ambient";
      }

      return "ZodiacHQ_Combat";
    }

    public override void Update(GameTime gameTime)
    {
      // spawning zombies!
      base.Update(gameTime);
      if(timeZombieSpawn != null && timeZombieSpawn.Update(gameTime))
      {
        // No more than 10 spawned zombies are alive at once. A blocked tick doesn't reduce the
        // count, so all 30 still spawn eventually.
        if(GameBase.ptr.CanSpawnEntity() && spawnedZombies.Count < 10) // a fair limit
        {
          spawnedZombies.Add(EntityFactory.CreateZombie(spawnTiles, 6));
          numZombiesToSpawn --;
          if(numZombiesToSpawn < 1)
          {
            timeZombieSpawn = null;
            // After the last spawn, the attack ends 5000 ms later even if zombies are still alive.
            timeUntilCanTalkToSoldiers = 5000;
          }
        }
      }

      if(timeUntilCanTalkToSoldiers > 0)
      {
        timeUntilCanTalkToSoldiers -= GameBase.ptr.ElapsedGameTimeInMilliseconds;
        if(timeUntilCanTalkToSoldiers <= 0)
        {
          OnZombieAttackFinish();
        }
      }

      // if we have started the zombie attack - check to spawn soldiers
      if(timeZombieSpawn != null && timeUntilAlliesArrive > 0)
      {
        timeUntilAlliesArrive -= GameBase.ptr.ElapsedGameTimeInMilliseconds;
        if(timeUntilAlliesArrive <= 0)
        {
          entityDoorAllySpawn.Flags.Set(EntityFlag.CANT_INTERACT, true);
          map.OpenDoor(entityDoorAllySpawn);
          entityDoorAllySpawn = null;

          List<Point> spawnPoints = new List<Point>();
          spawnPoints.Add(new Point(81, 14));
          spawnPoints.Add(new Point(81, 15));
          spawnPoints.Add(new Point(81, 16));

          foreach(Point tile in spawnPoints)
          {
            Entity entity = EntityFactory.Create("ally_soldier_human", "ally_soldier_human", map.MapToWorld(tile));
            entity.AIOrder = AIOrder.ORDER_DEFEND_THEN_ROAM; // aggressive
            entity.Flags.Set(EntityFlag.SPEAKABLE, false);
            entity.Flags.Set(EntityFlag.SOLID, false);
            entity.Flags.Set(EntityFlag.PUSHABLE, false);
            entity.Flags.Set(EntityFlag.SYNCHRONISED_WITH_MAP, true);
            entity.State.canUpdate(true);
            entity.State.canDraw(true);
            entity.FadeIn();
            // Sends each soldier into the room, to a tile 1 + Rand.GetInt(5) columns west of its
            // spawn tile on the same row.
            entity.PositionToMoveTo = map.MapToWorld(new Point(tile.X - (1 + GameBase.ptr.Rand.GetInt(5)), tile.Y)); // move away from the doorway
            Int32 size = GameBase.ptr.EntityManagerContainer[(int)EntityManagerType.ZOMBIES].Count;
            // Targets a random zombie from the zombie manager, or nothing if it is empty.
            entity.Target = size > 0 ? GameBase.ptr.EntityManagerContainer[(int)EntityManagerType.ZOMBIES][GameBase.ptr.Rand.GetInt(size)] : null;
            spawnedAllies.Add(entity);
          }

          missionTextTitle = missionTextInventory = "pilot and a soldier must survive";
        }
      }
    }

    /// <summary>
    /// Reaching the exit tiles loads the next map through OnExitMap.
    /// </summary>
    public override void OnExitMapTiles(Object sender, EventArgs args)
    {
      OnExitMap();
    }

    public override void OnExitMap()
    {
      // Sets the map to load next.
      Map.mapToLoad = "Ch4Map4";
    }

    #endregion
  }
}
