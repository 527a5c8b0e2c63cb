using System;

namespace _Core
{
    /// <summary>
    /// A queue of spoken lines, each with its speaker's portrait; lines may carry buttons.
    /// </summary>
    public class Conversation
    {
        public void Clear()
        {
            throw new NotImplementedException("Conversation.Clear");
        }

        public void Add(Entity speaker, string text)
        {
            throw new NotImplementedException("Conversation.Add");
        }

        public void Add(Entity speaker, string text, string voiceName)
        {
            throw new NotImplementedException("Conversation.Add");
        }

        public void Add(Entity speaker, string text, string buttonText, EventHandler onButton)
        {
            throw new NotImplementedException("Conversation.Add");
        }

        public void Add(Entity speaker, string text, string option1Text, EventHandler onOption1, string option2Text, EventHandler onOption2)
        {
            throw new NotImplementedException("Conversation.Add");
        }

        public void Start(Entity npc, EventHandler onFinished = null, EventHandler onSkipped = null)
        {
            throw new NotImplementedException("Conversation.Start");
        }

        public void NextText()
        {
            throw new NotImplementedException("Conversation.NextText");
        }

        public void OnFinish(object sender, EventArgs e)
        {
            throw new NotImplementedException("Conversation.OnFinish");
        }
    }
}
