/*
 * Setting NormalWeight rewrites components 3 to 5 of every input vector as its stored normal times
 * the weight, then reports V as changed.
 */
namespace SOMS
{
    public class VertexNormalTrainData : TrainData
    {
        public double[][] NormalizedNormals;
        double _NormalWeight = 0.0;
        public double NormalWeight
        {
            get
            {
                return _NormalWeight;
            }
            set
            {
                this._NormalWeight = value;
                // Each V row needs at least six components and a matching NormalizedNormals entry.
                for (int i = 0; i < V.Length; i++)
                    for (int j = 3; j < 6; j++)
                        V[i][j] = NormalizedNormals[i][j - 3] * _NormalWeight;
                NotifyPropertyChanged("V");
            }
        }
    }
}
