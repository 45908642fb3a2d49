using System;
using System.Collections.Generic;
using System.Linq;
using Tools;
using System.ComponentModel;

namespace SOMS
{
    /// <summary>
    /// Network of prototype vertices learned by growing neural gas. IsStop is polled between
    /// samples and periods, so a stop request takes effect after the current sample.
    /// </summary>
    public class GrowingNeuralGas : ControllableANN
    {
        public bool IsStop;
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public class Vertex
        {
            /// <summary>
            /// Koordináta-vektor
            /// </summary>
            public double[] W;
            
            /// <summary>
            /// Mennyire illeszkedik
            /// </summary>
            public double Error { get; set; }
            
            /// <summary>
            /// Melyik kisebb komponens része (pl.: Arcok, nem Arcok, szemüveg, ....)
            /// </summary>
            public int Component { get; set; }

            /// <summary>
            /// Szomszédos élek
            /// </summary>
            public Heap<Edge> E = new Heap<Edge>();
        }

        /// <summary>
        /// Edge objects are shared: the same instance sits in the edge heaps of both V1 and V2.
        /// </summary>
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public class Edge : IComparable
        {
            /// <summary>
            /// Élek csúcsai
            /// </summary>
            public Vertex V1 { get; set; }
            /// <summary>
            /// Élek csúcsai
            /// </summary>
            public Vertex V2 { get; set; }

            /// <summary>
            /// Hány lépése volt, hogy referenciavektorokat vettek fel akörnyezetéből
            /// </summary>
            public double Age { get; set; }

            public Vertex Opposite(Vertex v)
            {
                if (v == V1) return V2;
                else return V1;
            }

            /// <summary>
            /// Reversed on purpose: an edge with a larger Age compares as smaller. The aging loop
            /// in LearnOneExample only inspects E[0], so it relies on the heap keeping the oldest
            /// edge at index 0.
            /// </summary>
            public int CompareTo(object obj)
            {
                if (!(obj is Edge)) return 1;
                else
                {
                    Edge e = (Edge)obj;
                    if (e.Age > Age) return 1;
                    else if (e.Age == Age) return 0;
                    else return -1;
                }
            }
        }

        private SOMInput _InputType;
        public SOMInput InputType
        {
            get
            {
                return _InputType;
            }
            private set
            {
                _InputType = value;
            }
        }

        public System.Action<ANNProgressInfo> OnProgress { get; set; }

        public TrainData DefaultInput { get; set; }

        public double Lambda { get; set; }

        public double EpsilonB { get; set; }

        public double EpsilonN { get; set; }

        public double Alpha { get; set; }

        public double AlphaMax { get; set; }

        public double D { get; set; }

        public bool GrayFaceFromComponent { get; set; }

        public List<double[]> Representants = new List<double[]>();

        /// <summary>
        /// Osztalyozo.
        /// </summary>
        public GNNClassify Classifier { get; set; }

        private int _Dimension;
        /// <summary>
        /// Azon pontok aminek a hálózatot felépiítjük.3D-be 3-as, XYZ+normálvektor akkor 6 ..
        /// </summary>
        public int Dimension
        {
            get
            {
                return _Dimension;
            }
            // Any assignment, even of the same value, calls Initialize and throws away the learned
            // network.
            set
            {
                Initialize(value);
            }
        }

        public int Step { get; set; }

        /// <summary>
        /// Ha igaz, Lambda lépésenként veszünk fel új csúcsot, különben Lambda mintánként
        /// </summary>      
        public bool LambdaIsPerStep { get; set; }

        /// <summary>
        /// A csúcspontok maximális száma
        /// </summary>
        public int MaxSize { get; set; }

        private Random r = new Random(123);

        private bool Running = false;

        /// <summary>
        /// Csúcspontok
        /// list of vertices
        /// </summary>
        public List<Vertex> V { get; private set; }

        private GrayFaces gf = null;
     

        public GrowingNeuralGas(SOMInput inputType)
        {
            V = new List<Vertex>();
            Lambda = 1000;
            EpsilonB = 0.2;
            EpsilonN = 0.006;
            Alpha = 0.5;
            AlphaMax = 50;
            D = 0.995;
            InputType = inputType;
            MaxSize = 400; // csúcspontok száma
            GrayFaceFromComponent = false;
            // The vector length per input type: 3 is XYZ, 6 is XYZ plus normal.
            switch (InputType)
            {
                case SOMInput.VertexWithNormal:
                    Dimension = 6;
                    break;
                case SOMInput.VertexWithNormalDifference:
                    Dimension = 4;
                    break;
                case SOMInput.FullFlexible:
                    Dimension = 8;
                    break;
                default:
                    Dimension = 3;
                    break;
            }
            LambdaIsPerStep = false; // Mindig addig megyünk amíg el nem érjük a MaxSize csúcspontot
            Classifier = new GNNClassify(this);

            // Set after the constructor's Dimension assignment. That assignment already built the
            // two start vertices.
            GrayZOrder = true;
        }

        /// <summary>
        /// GNN reset
        /// </summary>
        public void Reset()
        {
            Initialize(Dimension);
            gf = null;
        }

        /// <summary>
        /// Inicializálja a hálót
        /// </summary>
        /// <param name="dimension"></param>
        private void Initialize(int dimension)
        {
            Running = false;
            gf = null;
            _Dimension = dimension;
            // Two start vertices that differ only in the first coordinate, 0.4 and 0.6, with every
            // other coordinate at 0.5. They are joined by one edge, so the neighbor search always
            // finds two vertices.
            double[] w1 = new double[Dimension];
            double[] w2 = new double[Dimension];
            for (int i = 0; i < Dimension; i++) w1[i] = w2[i] = 0.5;
            w1[0] = 0.4;
            w2[0] = 0.6;
            V.Clear();
            V.Add(new Vertex() { W = w1 });
            V.Add(new Vertex() { W = w2 });

            AddEdge(V[0], V[1]);

            Step = 0;
            Representants.Clear();
        }

        /// <summary>
        /// Megkeresi a input vektorhoz legközelebbi n db pontot, dist távolsággal
        /// </summary>
        /// <param name="input">Bemenő pont .. ponthalmaz elemhez legközelibb pontokat keresük</param>
        /// <param name="n">Hány legközelebbi pontot keresünk</param>
        /// <param name="dist">Távolság függvény</param>
        /// <returns>A talált csúcspontok indexei távolság szerint növekvő sorrendben</returns>
        public int[] FindBestN(double[] input, int n, MetricFunction dist)
        {
            int i, p;
            int[] result;

            // Ha az összeset kéri, rendezve adjuk vissza az indexeket
            if (n >= V.Count)
            {
                // When n reaches the vertex count, all indices come back fully sorted by distance.
                var r = Enumerable.Range(0, V.Count).ToList();
                r.Sort((i1, i2) => dist(V[i1].W, input).CompareTo(dist(V[i2].W, input)));
                return r.ToArray();
            }

            // Kivalasztjuk amit kell
            result = new int[n];
            // Insertion sort of the first n vertices into result, nearest first.
            for (i = 0; i < n; i++)
            {
                // Beillesztes
                p = i;
                while ((p > 0) && dist(input, V[i].W) < dist(input, V[result[p - 1]].W))
                {
                    if (p < n) result[p] = result[p - 1];
                    p--;
                }
                result[p] = i;
            }

            // Each further vertex is moved in only if it beats the current n-th best. When p stays
            // at n, the vertex is dropped.
            for (i = n; i < V.Count; i++)
            {
                p = n;
                while (p > 0 && dist(input, V[i].W) < dist(input, V[result[p - 1]].W))
                {
                    if (p < n) result[p] = result[p - 1];
                    p--;
                }
                if (p < n) result[p] = i;
            }
            return result;
        }

        /// <summary>
        /// Megkeresi a input vektorhoz legközelebbi 2 pontot, n=2 a Findbest függvényt hívja meg
        /// </summary>
        /// <param name="input">Input vektor</param>
        /// <param name="dist">Távolság függvény</param>
        /// <returns></returns>
        public int[] FindBest2(double[] input, MetricFunction dist)
        {
            return FindBestN(input, 2, dist);
        }

        /// <summary>
        /// Beadott tanítópelda. inputData bemenő pont. data a beadott ponthalmaz 
        /// </summary>
        /// <param name="periods">Ciklusok száma</param>
        /// <param name="inputData">Bemenő vektorok</param>
        public void RunFor(int periods, TrainData inputData, TrainingSet set )
        {

            Running = true;
            // Reseeded with 123 on every run, so equal data and settings give the same shuffle
            // order and the same network.
            r = new Random(123);
            if (inputData is FullFlexTrainData &&
                (inputData as FullFlexTrainData).Dimensions != Dimension) Dimension = (inputData as FullFlexTrainData).Dimensions;
            DefaultInput = inputData;
            gf = null;
            IsStop = false;

            int[] inpSet;
            // For Border and Interior, inpSet is the TrainData's own array, so the shuffle below
            // also reorders it.
            if (set == TrainingSet.Both)
            {
                inpSet = new int[inputData.V.Length];
                for (int i = 0; i < inpSet.Length; i++) inpSet[i] = i;
            }
            else if (set == TrainingSet.Border)
                inpSet = inputData.Border;
            else inpSet = inputData.Interior;


            for (int k = 0; k < periods && !IsStop; k++)
            {
                // az inputSet halmazt random permutáljuk meg minden egyes periodusban
                int i = 0;
                // Fisher-Yates shuffle. Each slot i swaps with a random slot in [i, Length).
                for (; i < inpSet.Length; i++)
                {
                    int n = r.Next(i, inpSet.Length);
                    int tmp = inpSet[n];
                    inpSet[n] = inpSet[i];
                    inpSet[i] = tmp;
                }

                // Az új sorrendben tanítjuk a mintákat, Lambda mintánként új csúcsot veszünk fel
                i = 0;
                for (; i < inpSet.Length && !IsStop; i++)
                {
                    LearnOneExample(inputData.V[inpSet[i]], inputData.Metric);
                    // True at i = 0, so every period starts with a node insertion. With Lambda =
                    // 1000, nodes are also added at samples 1000, 2000 and so on of the period.
                    if (!LambdaIsPerStep && i % Lambda == 0) CreateNewNode();
                }
                // The cached gray faces no longer match the moved vertices.
                gf = null;
                NextIteration(); // I. tanitas utani dolgok

                if (OnProgress != null)
                {
                    OnProgress(new ANNProgressInfo()
                    {
                        Error = 0,
                        Step = Step
                    });
                }
            }
            Running = false;
        }

        private void LearnOneExample(double[] p, MetricFunction metricFunction)
        {
            /*
                * 1)	Válasszunk ki a bemeneti mintahalmazból egy x mintavektort
            */

            /*
                * 2)	Határozzuk meg a legközelebbi referenciavektor párt (ce,cg)!
            */
            int[] ceg = FindBest2(p, metricFunction);
            int center = ceg[0];
            int near = ceg[1];

            /*
                * 3)	Számítsuk újra a hálózat élek vektorait (szomszédsági kapcsolatokat létesítsünk)
            */
            // A legjobban illeszkedő vertex összes élét age+1-re állítuk
            int i = 0;
            // The winner's edges are aged in place. Their order in the winner's heap holds, because
            // all of them grow by the same amount; each is re-sifted in its neighbour's heap.
            for (; i < V[center].E.Count; i++)
            {
                Edge e = V[center].E[i];
                e.Age += 1;
                Heap<Edge> oppE = e.Opposite(V[center]).E;
                oppE.Decreased(oppE.IndexOf(e));
            }

            /* 
                * 4)	Növeljük a leginkább illeszkedő referenciavektorhoz rendelt függő változóját az alábbi összefüggés szerint! 
            */
            double dist = metricFunction(p, V[center].W);
            // Squared distance is added. A sample 0.2 away adds 0.04. CreateNewNode splits next to
            // the vertex with the largest total.
            V[center].Error += dist * dist;

            /* 
                * 5)	Szomszédolási függvény használatával finomhangoljuk a referenciavektorok és szomszédjainak értékét
            * */
            // A center vektort EpsilonB arányban a minta felé mozgatjuk
            int k;
            for (k = 0; k < Dimension; k++)
            {
                V[center].W[k] += (p[k] - V[center].W[k]) * (EpsilonB);
            }

            int neari = -1;
            Heap<Edge> e1 = V[center].E;

            // A center vektor minden szomszédjára 
            for (i = 0; i < e1.Count; i++)
            {
                // Scans the winner's edges, so only direct neighbors move, at the smaller EpsilonN
                // rate.
                Vertex oppV = e1[i].Opposite(V[center]);
                if (oppV == V[near]) neari = i;
                for (k = 0; k < Dimension; k++)
                {
                    oppV.W[k] += (p[k] - oppV.W[k]) * (EpsilonN); /* A szomszédokat is mozgatjuk, de kisebb mértékben, mint a győztes referenciavektort */
                }
            }

            /*
                * 6)	Ha ce és cg között van él, állítsuk az életkorát nullára, különben hozzunk létre új élt nulla életkorral
            */
            if (neari != -1)
            {
                Edge e = e1[neari];
                e1[neari].Age = 0;
                // The age was lowered, so the shared edge is re-sifted in both endpoint heaps.
                e1.Decreased(neari);
                V[near].E.Decreased(V[near].E.IndexOf(e));
            }
            else
            {
                AddEdge(V[center], V[near]);
            }

            /*
                * 7) Távolítsuk el azokat az éleket, melyek életkora nagyobb, mint egy előre meghatározott érték. Távolítsuk el a csomópontokat ha azoknak nincs többé kimenő élük
            */
            List<Vertex> removeV = null;
            // Removes edges older than AlphaMax from the winner, oldest first. Each RemoveEdge
            // takes the edge out of e1, so the loop ends.
            while (e1.Count > 0 && e1[0].Age > AlphaMax)
            {
                Vertex oppV = e1[0].Opposite(V[center]);
                RemoveEdge(V[center], oppV);
                if (oppV.E.Count == 0)
                {
                    if (removeV == null) removeV = new List<Vertex>();
                    removeV.Add(oppV);
                }
            }

            // ce csúcspontba nem vezet él, akkor töröljük csúcspontokat
            if (e1.Count == 0) V.RemoveAt(center);
            if (removeV != null)
            {
                foreach (Vertex vv in removeV)
                    V.Remove(vv);
            }
        }

        private void NextIteration()
        {
            Step += 1;
            if (LambdaIsPerStep)
            {
                // Only used when LambdaIsPerStep is set. One node is then added every Lambda
                // periods instead of every Lambda samples.
                if (Step % Lambda == 0)
                {
                    CreateNewNode();// uj csucs letrehozasa
                }
            }
        }

        /// <summary>
        /// Új csúcspont létrehozása
        /// </summary>
        private void CreateNewNode()
        {
            // Reaching MaxSize stops training instead of growing further.
            if (V.Count == MaxSize) // Letszam maximumara erunk
            {
                IsStop = true;
            }
            else
            {
                // Illeszkedés maximumát felvevő csúcspont
                int qi = 0; // q index
                // q is the vertex with the largest accumulated error. Ties keep the lowest index.
                for (int i = 1; i < V.Count; i++) if (V[i].Error > V[qi].Error) qi = i;

                // q-val szomszédos csúcsok maximum illeszkedése
                int fi = 0;
                // If q has no edges, no vertex is inserted in this call.
                if (V[qi].E.Count > 0)
                {
                    Vertex q = V[qi];
                    // The neighbor of q with the largest error receives the new vertex between
                    // itself and q.
                    for (int i = 1; i < V[qi].E.Count; i++) if (q.E[i].Opposite(q).Error > q.E[fi].Opposite(q).Error) fi = i;
                    Vertex qq = q.E[fi].Opposite(q);
                    // The q–qq edge is replaced by two edges through the new midpoint vertex.
                    RemoveEdge(q, qq);
                    // Új pontot felvevő élek és az új csúcspont létrehozása
                    double[] w = new double[Dimension];
                    for (int i = 0; i < Dimension; i++) w[i] = (q.W[i] + qq.W[i]) / 2;
                    // Both errors are scaled by Alpha, and the new vertex copies q's reduced
                    // value. With Error 10 and Alpha 0.5, both q and the new vertex end at 5.
                    q.Error *= Alpha;
                    qq.Error *= Alpha;
                    Vertex vz = new Vertex() { W = w, Error = q.Error };
                    V.Add(vz);
                    AddEdge(q, vz);
                    AddEdge(qq, vz);
                }
                // Checked again after growth, so the run stops as soon as the limit is reached.
                if (V.Count == MaxSize) IsStop = true;


            }
        }

        private void AddEdge(Vertex vQ, Vertex vR)
        {
            Edge e = new Edge();
            e.Age = 0;
            e.V1 = vQ;
            e.V2 = vR;
            vQ.E.Push(e);
            vR.E.Push(e);
        }

        private void RemoveEdge(Vertex vQ, Vertex vF)
        {
            // Assumes the edge exists. Both heaps drop the same shared instance.
            Edge e = vQ.E.Find(ed => (ed.V1 == vF || ed.V2 == vF));
            vQ.E.HeapRemoveAt(vQ.E.IndexOf(e));
            vF.E.HeapRemoveAt(vF.E.IndexOf(e));
        }

        /// <summary>
        /// Csak az IsStop-ot állítja be igazra
        /// </summary>
        public void Stop()
        {
            IsStop = true;
        }

        /// <summary>
        /// Labels connected parts of the edge graph as components 0, 1, 2, ...
        /// </summary>
        public void GetComponents()
        {
            foreach (Vertex v in V)
            {
                v.Component = -1;
            }
            // az együtt bejárt csúcsok egy komponenst alkotnak
            int cc = 0;
            Representants.Clear();
            foreach (Vertex v in V)
            {
                if (v.Component == -1)
                {
                    // The representative becomes the mean of the member weights. Members at 0.2
                    // and 0.4 in one coordinate give 0.3.
                    double[] mW = (double[])v.W.Clone();
                    Representants.Add(mW);


                    v.Component = cc;
                    // Bfs
                    Queue<Vertex> listV = new Queue<Vertex>();
                    listV.Enqueue(v);
                    // Counts the start vertex as well, since its weights seed the sum.
                    double cCount = 1; // Hany csucspontot Bejarunk
                    while (listV.Count > 0)
                    {
                        Vertex vv = listV.Dequeue();
                        foreach (Edge e in vv.E)
                            if (e.Opposite(vv).Component == -1)
                            {
                                Vertex ev = e.Opposite(vv);
                                listV.Enqueue(ev);
                                ev.Component = cc;
                                for (int j = 0; j < Dimension; j++) mW[j] += ev.W[j];
                                cCount += 1;
                            }
                    }
                    for (int j = 0; j < Dimension; j++) mW[j] /= cCount;
                    cc++;
                }

            }
        }

        /// <summary>
        /// A háromszögekhez klasztert, a klaszterekhez szürkeségi értéket rendel
        /// </summary>
        public GrayFaces GetGrayFaces(TrainData inputData, List<int> triangles)
        {
            // The result is cached and rebuilt only after a reset or a weight change. While
            // training runs, the old value, possibly null, is returned.
            if (gf == null && !Running)
            {
                if (GrayFaceFromComponent)
                {
                    GetComponents();
                }
                else
                {
                    Classifier.AutoClassify();
                    // Component indices taken from the classifier become the clusters used below.
                    for (int i = 0; i < Classifier.classes.Length; i++) V[i].Component = Classifier.classes[i];
                    Representants = new List<double[]>();
                    for (int i = 0; i < Classifier.Representants.Count; i++) Representants.Add(Classifier.Representants[i].inppos[0]);
                }
                gf = new GrayFaces();
                gf.Representants = Representants.ToArray();
                gf.CalculateGrayFromRepresentants(GrayZOrder);
                gf.TriangleToCluster = new Dictionary<int, int>();
                foreach (int triangle in triangles)
                {
                    int[] classes = inputData.TriangleToInputs(triangle).Select(idx => InputVectorToClass(inputData.V[idx], inputData.Metric)).ToArray();
                    // For this input type, the triangle's original vectors replace the classes
                    // computed just before.
                    if (inputData is Raw3DFilteredDifferenceTrainData)
                    {
                        classes = (inputData as Raw3DFilteredDifferenceTrainData).
                            OriginalTriangleToInputVectors(triangle).
                            Select(w => InputVectorToClass(w, inputData.Metric)).ToArray();
                    }
                    // A háromszög csúcsainak többségi osztálya
                    if (classes.Length > 2)
                        gf.TriangleToCluster[triangle] = (classes[0] != classes[1] && classes[0] != classes[2]) ? classes[1] : classes[0];
                    else if (classes.Length > 0)
                        gf.TriangleToCluster[triangle] = classes[0];
                }
            }
            return gf;
        }

        public bool GrayZOrder { get; set; }

        private int InputVectorToClass(double[] v, MetricFunction f)
        {
            int[] x = FindBestN(v, 1, f);
            // The component of the nearest vertex. An empty result maps to 0.
            if (x.Length > 0 && x[0] > -1) return V[x[0]].Component;
            else return 0;
        }

        public void Perturbate(double strength)
        {
            // Fixed seed, so repeated calls add the same offsets. Each offset is uniform in
            // [-strength, strength).
            Random r = new Random(123);
            for (int i = 0; i < V.Count; i++)
            {
                double[] w = V[i].W;
                for (int j = 0; j < Dimension; j++) w[j] += r.NextDouble() * strength * 2 - strength;
            }
            gf = null;
        }
    }
}
