using System;

namespace SOMS 
{
    /// <summary> 
    /// An ANN Progress contains information about error
    /// and step count during training. 
    /// </summary>  
    public struct ANNProgressInfo
    {
        /// <summary>
        /// Progress number steps
        /// </summary>
        public int Step { get; set; }

        /// <summary>
        /// Error during training
        /// </summary>
        public double Error { get; set; }
    }
}
