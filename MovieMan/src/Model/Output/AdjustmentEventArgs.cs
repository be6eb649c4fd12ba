/*
 * Carries an adjustment action plus an old and a new string value, each set once by the
 * constructor and read-only afterwards through private setters.
 */
using System;

namespace MovieMan.Model.Output
{
    public class AdjustmentEventArgs : EventArgs
    {
        public enum AdjustmentAction
        {
            RemoveEntry,

            AdjustArtworkPath,
            RemoveArtwork
        }

        public AdjustmentEventArgs(AdjustmentAction action, string oldvalue, string newvalue)
        {
            Action = action;
            OldValue = oldvalue;
            NewValue = newvalue;
        }

        public AdjustmentAction Action { get; private set; }

        public string OldValue { get; private set; }

        public string NewValue { get; private set; }
    }
}
