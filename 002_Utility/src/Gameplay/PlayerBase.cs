/*
 * Base player whose placeholder behavior subclasses override. It reports itself connected and
 * named "No Player", has no image, fails Validate, answers 0 and has empty answer hooks. UserData
 * holds any object the caller attaches.
 */
using Alretra.Rabbit.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using System.Xml.Serialization;

namespace Alretra.Rabbit.Gameplay
{
    public class PlayerBase
    {
        private object _UserData;
        public object UserData { get { return _UserData; } set { _UserData = value; } }
        public bool IsPlaying { get; set; }

        public virtual bool Connected
        {
            get { return true; }
        }

        public virtual string Name
        {
            get { return "No Player"; }
            
        }

        public virtual Texture2D Image
        {
            get { return null; }
        }

        public virtual bool Validate()
        {
            return false;
        }

        public virtual int GetAnswer()
        {
            return 0;
        }

        public virtual void SignalAlowAnswer(bool ForceFeedback)
        {

        }

        public virtual void AfterAnswerGiven(bool ForceFeedback)
        {

        }

        
    }
}
