using System.Collections;
using Sfs2X.Core;

namespace TaldaRio
{
    public static class SmartFoxHelpers
    {
        /// <summary>A SmartFox event of the type with the arguments, as the client would dispatch it</summary>
        public static BaseEvent CreateBaseEvent(string type, Hashtable args)
        {
            return new BaseEvent(type, args);
        }
    }
}
