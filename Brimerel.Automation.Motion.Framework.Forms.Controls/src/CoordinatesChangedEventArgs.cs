/*
 * Carries a Coordinates value as event data. The value can be given to the constructor or set
 * later through NewCoordinates, and the parameterless constructor leaves it at its default.
 */
using System;

namespace Brimerel.Automation.Motion.Framework.Forms.Controls
{
    public class CoordinatesChangedEventArgs : EventArgs
    {

        #region Members

        private Coordinates newCoordinates;

        #endregion
        #region Constructor
        public CoordinatesChangedEventArgs(Coordinates c)
        {
            NewCoordinates = c;
        }
        public CoordinatesChangedEventArgs()
        {
        }
        #endregion
        #region Public Members

        public Coordinates NewCoordinates
        {
            get
            {
                return newCoordinates;
            }
            set
            {
                newCoordinates = value;
            }
        }
        #endregion
    }
    
}
