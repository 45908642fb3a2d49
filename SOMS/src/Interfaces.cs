using System.Collections.Generic;

namespace SOMS
{
    /// <summary>
    /// Enumerate the input types.
    /// </summary>
    public enum SOMInput
    {
        /// <summary>
        /// Train data presented as raw 3D vertices - RGB interpreted as XYZ
        /// </summary>
        Raw3D,

        /// <summary>
        /// Train data presented as 3x3 vertices and normal vector, each centered in vertex
        /// </summary>
        VertexWithNormal,

        /// <summary>
        /// Train data presented as 3x3 vertices and normal difference vector, each centered in vertex
        /// </summary>
        VertexWithNormalDifference,

        /// <summary>
        /// Train data presented as raw 3D vertices - RGB interpreted as XYZ - filtered by normal difference criterion
        /// </summary>
        Raw3DFilteredDifference,

        /// <summary>
        /// Train data presented as raw 3D vertices - specified by arbitrary vector of numbers
        /// </summary>
        FullFlexible,
    }

    /// <summary>
    /// Determines the set for training.
    /// </summary>
    public enum TrainingSet
    {
        /// <summary>
        /// Both border and interior are trained at once.
        /// </summary>
        Both,

        /// <summary>
        /// Only border is trained.
        /// </summary>
        Border,

        /// <summary>
        /// Only interior is trained.
        /// </summary>
        Interior
    }

    /// <summary>
    /// This maps a triangle index to the input indices that belong to it.
    /// </summary>
    public delegate System.Collections.Generic.IEnumerable<int> TriangleMappingFunction(int triangle);


    /// <summary>
    /// This is the distance between two vectors, which clustering and winner search minimise.
    /// </summary>
    public delegate double MetricFunction(double[] A, double[] B);

}
