/*
 * Tracks two tutorial progress counters from a wrapped hashtable, each defaulting to 0, and adds
 * any missing key back so the hashtable stays complete. SetTutorialStep changes both the property
 * and the hashtable, keeping the two in step.
 */
using TaldaRio.Extensions;

namespace TaldaRio.Model.UserConfig
{
    public class Tutorial : SFSObjectWrapper<Tutorial>
    {
        public Tutorial(object obj) : base(obj)
        { }

        public int Step { get; private set; }
        public int InGameStep { get; private set; }

        public override void UpdateObject()
        {
            base.UpdateObject();

            // The "step" key backs Step and the "stepInGame" key backs InGameStep.
            Step = rawHash.Get("step", 0);
            InGameStep = rawHash.Get("stepInGame", 0);
            
            if (!rawHash.Contains("step"))
            {
                rawHash.Add("step", Step);
            }
            if (!rawHash.Contains("stepInGame"))
            {
                rawHash.Add("stepInGame", InGameStep);
            }
        }

        /// <summary>
        /// Only Step can be changed here; InGameStep is set only by UpdateObject.
        /// </summary>
        public void SetTutorialStep(int step)
        {
            Step = step;
            UpdateHashKey("step", step);
        }

        /// <summary>
        /// Adds the key if it is missing, otherwise replaces its value, as Audio does.
        /// </summary>
        private void UpdateHashKey(object key, object value)
        {
            if (!rawHash.Contains(key))
            {
                rawHash.Add(key, value);
            }
            else rawHash[key] = value;
        }
    }
}
