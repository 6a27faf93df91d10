/*
 * Holds on-screen text messages as mutable Message objects and builds a GUI style sized from the
 * screen in Awake. Draw either returns the message it was given or wraps a string in a new
 * Message. A message's DestroyAfter passes itself and a delay in seconds to the static
 * StopInternal.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

namespace ValviNia.Tools
{
    public class GuiDrawer : MonoBehaviour
    {
        private float _width;
        private float _height;
        private GUIStyle _style;
        
        public class Message
        {
            public string Text;

            public Message(string text)
            {
                Text = text;
            }
            
            public void DestroyAfter(float seconds)
            {
                StopInternal(this, seconds);
            }
        }

        /// <summary>
        /// Static, so one list is shared by every GuiDrawer instance.
        /// </summary>
        private static readonly List<Message> _messages = new List<Message>();
        
        public Message Draw(Message message)
        {
            return message;
        }
        
        public Message Draw(string text)
        {
            return new Message(text);
        }
        
        private static void StopInternal(Message message, float seconds)
        {
            
        }
         
        private static void StopDrawing(Message message)
        {
            
        }
        
        private void Awake()
        {
            _width = Screen.width;
            _height = (Screen.height * 2f) / 100f; // 2% of height

            // The font size is the height cut to an int: a 1080-pixel-tall screen gives 21.6, so
            // fontSize is 21.
            _style = new GUIStyle
            {
                alignment = TextAnchor.UpperLeft,
                fontSize = (int)_height
            };
        }
        
        // ReSharper disable once InconsistentNaming
        private void OnGUI()
        {
        }
    }
}
