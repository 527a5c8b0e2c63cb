using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace _Core
{
    /// <summary>
    /// The maps of the chapter being played, the player and the in-game HUD and panels.
    /// </summary>
    public class MapManager
    {
        public enum State
        {
            Playing,
            ChangeToMainMenu,
            MAIN_MENU = ChangeToMainMenu,
            ChapterCompleted,
            GameOver
        }

        public State state;
        public WeaponPanel weaponPanel;

        public Map CurrentMap
        {
            get { throw new NotImplementedException("MapManager.CurrentMap"); }
        }

        public Entity Player
        {
            get { throw new NotImplementedException("MapManager.Player"); }
        }

        public bool DrawMap
        {
            set { throw new NotImplementedException("MapManager.DrawMap"); }
        }

        public bool EnableStealth
        {
            set { throw new NotImplementedException("MapManager.EnableStealth"); }
        }

        public bool AllCorpsesAreInteractive
        {
            set { throw new NotImplementedException("MapManager.AllCorpsesAreInteractive"); }
        }

        public bool CanAddMap
        {
            set { throw new NotImplementedException("MapManager.CanAddMap"); }
        }

        public bool ShowMiniMap
        {
            set { throw new NotImplementedException("MapManager.ShowMiniMap"); }
        }

        public void LoadContent()
        {
            throw new NotImplementedException("MapManager.LoadContent");
        }

        public void UnloadContent()
        {
            throw new NotImplementedException("MapManager.UnloadContent");
        }

        public void InitPlayer(string variantDbKey, string description)
        {
            throw new NotImplementedException("MapManager.InitPlayer");
        }

        public void OnExit()
        {
            throw new NotImplementedException("MapManager.OnExit");
        }

        public void OnChapterFinished(State state)
        {
            throw new NotImplementedException("MapManager.OnChapterFinished");
        }

        public bool ContainsKey(string mapName)
        {
            throw new NotImplementedException("MapManager.ContainsKey");
        }

        public void Add(string mapName, Map map)
        {
            throw new NotImplementedException("MapManager.Add");
        }

        public void OnSetMap(string mapName)
        {
            throw new NotImplementedException("MapManager.OnSetMap");
        }

        public void Update(GameTime gameTime)
        {
            throw new NotImplementedException("MapManager.Update");
        }

        public bool HandleInput(InputState input)
        {
            throw new NotImplementedException("MapManager.HandleInput");
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            throw new NotImplementedException("MapManager.Draw");
        }

        public bool AcceptGameInput()
        {
            throw new NotImplementedException("MapManager.AcceptGameInput");
        }

        public string MusicName()
        {
            throw new NotImplementedException("MapManager.MusicName");
        }

        public bool CanUpdateGameLogic()
        {
            throw new NotImplementedException("MapManager.CanUpdateGameLogic");
        }

        public bool IsCameraInterpolating()
        {
            throw new NotImplementedException("MapManager.IsCameraInterpolating");
        }

        public void OnPlayerFoundHealth()
        {
            throw new NotImplementedException("MapManager.OnPlayerFoundHealth");
        }

        public void OnPlayerReceivedHealth()
        {
            throw new NotImplementedException("MapManager.OnPlayerReceivedHealth");
        }

        public void OnPlayerReceivedAmmo()
        {
            throw new NotImplementedException("MapManager.OnPlayerReceivedAmmo");
        }

        public void OnPlayerReceivedKey(string description)
        {
            throw new NotImplementedException("MapManager.OnPlayerReceivedKey");
        }

        public void OnPlayerReceivedItem(string iconSpriteName, string description)
        {
            throw new NotImplementedException("MapManager.OnPlayerReceivedItem");
        }

        public void OnPlayerReceivedWeapon(string weaponName)
        {
            throw new NotImplementedException("MapManager.OnPlayerReceivedWeapon");
        }

        public void OnPlayerFoundVaccine()
        {
            throw new NotImplementedException("MapManager.OnPlayerFoundVaccine");
        }

        public void OnFailedObjective(string message)
        {
            throw new NotImplementedException("MapManager.OnFailedObjective");
        }

        public void OnFailedObjective(string message, Vector2 worldPosition)
        {
            throw new NotImplementedException("MapManager.OnFailedObjective");
        }

        public void AddHelpPanel(string texture, string title, string text)
        {
            throw new NotImplementedException("MapManager.AddHelpPanel");
        }

        public void AddKeyPadPanel(int passcode, EventHandler onSuccess, EventHandler onCancel)
        {
            throw new NotImplementedException("MapManager.AddKeyPadPanel");
        }

        public void AddComputerPanel(string text)
        {
            throw new NotImplementedException("MapManager.AddComputerPanel");
        }

        public void AddComputerPanel(string page1, string page2)
        {
            throw new NotImplementedException("MapManager.AddComputerPanel");
        }

        public void AddComputerPanel(List<string> pages)
        {
            throw new NotImplementedException("MapManager.AddComputerPanel");
        }

        public void AddComputerPanel(List<string> iconsOrTitles, List<string> pages)
        {
            throw new NotImplementedException("MapManager.AddComputerPanel");
        }

        public void AddEmailPanel(string text)
        {
            throw new NotImplementedException("MapManager.AddEmailPanel");
        }

        public void AddEmailPanel(string page1, string page2)
        {
            throw new NotImplementedException("MapManager.AddEmailPanel");
        }

        public void AddTvPanel(string texture, string text)
        {
            throw new NotImplementedException("MapManager.AddTvPanel");
        }

        public void AddTvPanel(string texture, List<string> texts)
        {
            throw new NotImplementedException("MapManager.AddTvPanel");
        }

        public void AddInformationPanel(string texture, List<string> titles, List<string> texts)
        {
            throw new NotImplementedException("MapManager.AddInformationPanel");
        }

        public void AddInformationPanel(List<string> textures, List<string> texts)
        {
            throw new NotImplementedException("MapManager.AddInformationPanel");
        }

        public void AddInformationPanel(string text)
        {
            throw new NotImplementedException("MapManager.AddInformationPanel");
        }

        public void AddDeadBodyPanel(string text)
        {
            throw new NotImplementedException("MapManager.AddDeadBodyPanel");
        }

        public void RemoveFloatingEntity()
        {
            throw new NotImplementedException("MapManager.RemoveFloatingEntity");
        }
    }
}
