using System;
using System.Linq;

namespace SOMS
{
    /// <summary>
    /// Controls the ANN training, pausing etc. Used for 3d morphing experiments in multiple ways.
    /// </summary>
    public interface ControllableANN
    {
        /// <summary>
        /// Holds the type of the input
        /// </summary>
        SOMInput InputType { get; }
        
        /// <summary>
        /// Holds the feedback when training, to know the application is alive
        /// </summary>
        Action<ANNProgressInfo> OnProgress
        {
            get;
            set;
        }

        /// <summary>
        /// Resets this instance on completely new data.
        /// </summary>
        void Reset();

        /// <summary>
        /// Runs for given amount of cycles or asynchronously if negative.
        /// </summary>
        /// <param name="periods">Number of cycles. If negative, performed asynchronously.</param>
        /// <param name="inputData">Input data for this run</param>
        /// <param name="set">Determines whether this training set contains full, border or interior data</param>
        void RunFor(int periods, TrainData inputData, TrainingSet set);

        /// <summary>
        /// Stops the machine from training immediately
        /// </summary>
        void Stop();

        void Perturbate(double strength);

        bool GrayZOrder { get; set; }

        TrainData DefaultInput { get; set; }

        /// <summary>
        /// Maps the triangles to clusters with a gray value each
        /// </summary>
        GrayFaces GetGrayFaces(TrainData inputData, System.Collections.Generic.List<int> triangles);
    }
}
