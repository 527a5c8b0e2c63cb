using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace _Core
{
    /// <summary>
    /// Base of the per-map scripts: tile events, conversations, rewards and the map's hooks.
    /// </summary>
    public class MapEventManager
    {
        public static string allySquadName;

        protected Map map;
        protected MapManager mapManager;
        protected Entity player;
        protected Conversation conversation;
        protected PortraitManager portraitManager;
        protected List<Point> exitTiles;
        protected string missionTextTitle;
        protected string missionTextInventory;

        public bool runningCutscene;
        public Entity entityCutsceneText;
        public Entity entityCutsceneButton;
        public Entity entityCutsceneBackground;

        public MapEventManager(Map map, Chapter chapter)
        {
            throw new NotImplementedException("MapEventManager.MapEventManager");
        }

        public void AddEventOnEnteredTile(string eventName, string prompt, EventHandler handler, List<Point> tiles)
        {
            throw new NotImplementedException("MapEventManager.AddEventOnEnteredTile");
        }

        public void AddEventOnEnteredTile(string eventName, EventHandler handler, List<Point> tiles)
        {
            throw new NotImplementedException("MapEventManager.AddEventOnEnteredTile");
        }

        public void AddEventOnEnteredTile(string eventName, Entity who, EventHandler handler, List<Point> tiles)
        {
            throw new NotImplementedException("MapEventManager.AddEventOnEnteredTile");
        }

        public void RemoveEventEventOnEnteredTile(string eventName)
        {
            throw new NotImplementedException("MapEventManager.RemoveEventEventOnEnteredTile");
        }

        public void RemoveEntityFromInteractionManager(Entity e)
        {
            throw new NotImplementedException("MapEventManager.RemoveEntityFromInteractionManager");
        }

        public void OnReceivedSilencer()
        {
            throw new NotImplementedException("MapEventManager.OnReceivedSilencer");
        }

        public void AddSilencer()
        {
            throw new NotImplementedException("MapEventManager.AddSilencer");
        }

        public void OnReceivedFlashlight()
        {
            throw new NotImplementedException("MapEventManager.OnReceivedFlashlight");
        }

        public void OnReceivedMap()
        {
            throw new NotImplementedException("MapEventManager.OnReceivedMap");
        }

        public void AddMap()
        {
            throw new NotImplementedException("MapEventManager.AddMap");
        }

        public bool GiveBaseballBatToPlayer()
        {
            throw new NotImplementedException("MapEventManager.GiveBaseballBatToPlayer");
        }

        public bool GiveLaserSightToPlayer()
        {
            throw new NotImplementedException("MapEventManager.GiveLaserSightToPlayer");
        }

        public bool GiveKnifeToPlayer()
        {
            throw new NotImplementedException("MapEventManager.GiveKnifeToPlayer");
        }

        public void PanCameraToPosition(Vector2 worldPosition)
        {
            throw new NotImplementedException("MapEventManager.PanCameraToPosition");
        }

        public void PanCameraToPosition(Vector2 worldPosition, int durationMs)
        {
            throw new NotImplementedException("MapEventManager.PanCameraToPosition");
        }

        public Entity InitSon()
        {
            throw new NotImplementedException("MapEventManager.InitSon");
        }

        public bool CanUpdateGameLogic()
        {
            throw new NotImplementedException("MapEventManager.CanUpdateGameLogic");
        }

        protected virtual void EquipPlayerInventory()
        {
            throw new NotImplementedException("MapEventManager.EquipPlayerInventory");
        }

        public virtual bool OnChangeTile(Entity entity)
        {
            throw new NotImplementedException("MapEventManager.OnChangeTile");
        }

        public virtual void OnInteract(Entity entity)
        {
            throw new NotImplementedException("MapEventManager.OnInteract");
        }

        public virtual void OnOpenDoor(Entity door)
        {
            throw new NotImplementedException("MapEventManager.OnOpenDoor");
        }

        public virtual void OnOpenKeyPad(Entity door)
        {
            throw new NotImplementedException("MapEventManager.OnOpenKeyPad");
        }

        public virtual void OnStartConversation(Entity npc)
        {
            throw new NotImplementedException("MapEventManager.OnStartConversation");
        }

        public virtual void OnKilledEntity(Entity entity)
        {
            throw new NotImplementedException("MapEventManager.OnKilledEntity");
        }

        public virtual void OnVaccinated(Entity entity)
        {
            throw new NotImplementedException("MapEventManager.OnVaccinated");
        }

        public virtual string MusicName()
        {
            throw new NotImplementedException("MapEventManager.MusicName");
        }

        public virtual void Update(GameTime gameTime)
        {
            throw new NotImplementedException("MapEventManager.Update");
        }

        public virtual Vector2 CameraPosition()
        {
            throw new NotImplementedException("MapEventManager.CameraPosition");
        }

        public virtual void OnExitMapTiles(object sender, EventArgs args)
        {
            throw new NotImplementedException("MapEventManager.OnExitMapTiles");
        }

        public virtual void OnExitMap()
        {
            throw new NotImplementedException("MapEventManager.OnExitMap");
        }
    }
}
