/*
 * Reports the share of the field that has been cut; Game counts 0.8 or more as a win.
 */
using System;

namespace ZalvoTec.GameCore.EventArgs
{
    public class FieldCutEventArgs : System.EventArgs
    {
        public FieldCutEventArgs(float cutRegionAmount)
        {
            CutRegionAmount = cutRegionAmount;
        }

        public float CutRegionAmount { get; }
    }
}
