/*
 * Growing Neural Gas factory. The static constructor registers one instance, CreateANN sizes and
 * resets a network for the chosen input type, CreateInput builds matching data from a face model
 * and stores it on the network, and PrepareResult wraps it for rendering. FullFlexible mode needs
 * FullFlexData set before CreateANN.
 */
using System;
using SOMS;
using System.ComponentModel;
using Tools;
using Rendering;

namespace FaceDisplay.Factories
{
    public class GNNFactory : ANNFactory
    {
        private double normalWeight;
        private double differencePercentageThreshold;
        private SOMInput inputType;

        [Description("Applies for VertexWithNormal and VertexWithNormalDifference; this is the weight of normal information for metric function (data are resized to [0..NormalWeight]^3, resp. [0..NormalWeight])")]
        public double NormalWeight
        {
            get { return this.normalWeight; }
            set { this.normalWeight = value; }
        }

        [Description("Applies for Raw3DFilteredDifference; only the upper DifferencePercentageThreshold of vertices with highest normal difference are selected")]
        public double DifferencePercentageThreshold
        {
            get { return this.differencePercentageThreshold; }
            set { this.differencePercentageThreshold = value; }
        }

        /// <summary>
        /// Declares its own InputType, which hides the base ANNFactory.InputType; CreateANN reads
        /// this one, so a value set through an ANNFactory reference does not reach it.
        /// </summary>
        public SOMInput InputType
        {
            get { return this.inputType; }
            set { this.inputType = value; }
        }

        public GNNFactory()
        {
            this.NormalWeight = 0.01;
            this.DifferencePercentageThreshold = 0.3;
            this.InputType = SOMInput.FullFlexible;
        }

        public override ControllableANN CreateANN()
        {
            // Vector length per input: 6 for position plus a three-component normal, 4 for
            // position plus one normal-difference value, FullFlexData.Dimensions for FullFlexible,
            // and 3 for any other type, Raw3DFilteredDifference included.
            int dim = 3;
            switch (this.InputType)
            {
                case SOMInput.VertexWithNormal: dim = 6; break;
                case SOMInput.VertexWithNormalDifference: dim = 4; break;
                case SOMInput.FullFlexible:
                    if (this.FullFlexData == null) throw new System.Exception("FullFlexData must be available first!");
                    dim = this.FullFlexData.Dimensions;
                    break;
            }
            GrowingNeuralGas gng = new GrowingNeuralGas(this.InputType);
            gng.Dimension = dim;
            gng.Reset();
            return gng;
        }

        /// <summary>
        /// A static constructor runs once, before the first instance or static member access, so
        /// the registry entry only appears after the type is first used.
        /// </summary>
        static GNNFactory()
        {
            ANNFactoryRegistry.Instance.RegisterFactory("Growing Neural Gas", new GNNFactory());
        }

        public override TrainData CreateInput(ControllableANN ann, VRMLFaceModel faceModel)
        {
            TrainData data = null;
            // Switches on the network's own InputType, not the factory's. FullFlexible returns
            // FullFlexData as is, which may be null.
            switch (ann.InputType)
            {
                case SOMInput.VertexWithNormal:
                    data = ModelTrainDataExtractor.ExtractPointNormals(faceModel, this.NormalWeight); break;
                case SOMInput.VertexWithNormalDifference:
                    data = ModelTrainDataExtractor.ExtractPointNormalDifference(faceModel, this.NormalWeight); break;
                case SOMInput.Raw3DFilteredDifference:
                    data = ModelTrainDataExtractor.ExtractRaw3DFilteredDifference(faceModel, this.DifferencePercentageThreshold); break;
                case SOMInput.FullFlexible:
                    data = this.FullFlexData; break;
                default:
                    data = ModelTrainDataExtractor.ExtractPoints(faceModel); break;
            }

            ann.DefaultInput = data;
            return data;
        }

        public override GLSelectable PrepareResult(ControllableANN ann)
        {
            // The as cast yields null when the network is not a GrowingNeuralGas.
            return new GLGNN(ann as GrowingNeuralGas);
        }
    }
}
