/*
 * Base for factories that build a ControllableANN, derive its training data from a VRMLFaceModel
 * and wrap the trained network in a GLSelectable; FullFlexData and InputType are plain settable
 * state for subclasses.
 */
using SOMS;
using Tools;
using Rendering;

namespace FaceDisplay
{
    public abstract class ANNFactory
    {
        public abstract ControllableANN CreateANN();
        public abstract TrainData CreateInput(ControllableANN ann, VRMLFaceModel faceModel);
        public abstract GLSelectable PrepareResult(ControllableANN ann);

        private FullFlexTrainData fullFlexData;
        public FullFlexTrainData FullFlexData
        {
            get { return this.fullFlexData; }
            set { this.fullFlexData = value; }
        }

        private SOMInput inputType;
        public SOMInput InputType
        {
            get { return this.inputType; }
            set { this.inputType = value; }
        }
    }
}
