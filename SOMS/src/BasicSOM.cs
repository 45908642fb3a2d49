using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace SOMS
{
    /// <summary>
    /// Базовый класс для карт Кохонена
    /// </summary>
    public class BasicSOM : ControllableANN
    {
        #region Neighbourhod topologies (topology)

        /// <summary>
        /// Структура карты
        /// </summary>
        public enum Topology
        {
            /// <summary>
            /// Прямоугольная
            /// </summary>
            Rectangular,  
            /// <summary>
            /// Шестиугольная
            /// </summary>
            Hexagonal     
        };

        /// <summary>Смещения для прямоугольной топологии</summary>
        public static int[] dxR = new int[] { -1, 0, 1, 0 };

        /// <summary>Смещения для шестиугольной топологии</summary>
        public static int[] dxH = new int[] { -1, -1, 0, 0, 1, 1 };

        /// <summary>Смещения для прямоугольной топологии</summary>
        public static int[] dyR = new int[] { 0, -1, 0, 1 };

        /// <summary>Смещения для шестиугольной топологии</summary>
        public static int[] dyH = new int[] { 1, 0, -1, 1, 0, -1 };

        #endregion

        #region Neurons data (Init)

        /// <summary>
        /// Центры кластеров = веса нейронов
        /// </summary>
        public double[,][] W { get; private set; }

        /// <summary>
        /// Топология сети
        /// </summary>
        public Topology NeighbourhodTopology { get; set; }
        [System.ComponentModel.Category("Info")]
        public int Dimension { get; private set; }
        [System.ComponentModel.Category("Info")]
        public int Width { get; private set; }
        [System.ComponentModel.Category("Info")]
        public int Height { get; private set; }

        /// <summary>
        /// Радиус окрестности (в нейронах решетки), в пределах которого
        /// нейроны обновляются при обучении
        /// </summary>
        public int ReasonableUpdateDistance;

        /// <summary>True если нужно остановить обучение</summary>
        public bool Stop;

        /// <summary>
        /// Генератор случайных чисел
        /// </summary>
        System.Random r;

        /// <summary>
        /// Для ускорения обучения: последний найденный нейрон-победитель для каждого входного вектора
        /// </summary>
        internal Dictionary<double[], Point> LastHit;

        #endregion

        #region Funcs (Init)

        /// <summary>
        /// Область поиска нейрона-победителя вокруг последнего найденного победителя
        /// </summary>
        private int ReasonableSearchDistance;

        /// <summary>
        /// Наибольшее смещение победителя за текущую итерацию,
        /// по нему задается область поиска для следующей итерации
        /// </summary>
        private int CurrentMaxSearchDistance;

        /// <summary>
        /// Используется для хранения триангуляции, чтоб не просчитывать ее каждый раз заново
        /// если карта не менялась с момента последней триангуляции
        /// </summary>
        internal GrayFaces grayFaces = null;

        /// <summary>
        /// Использовать кеш последних победителей при поиске
        /// </summary>
        private bool WinnerNeuronCache = false;

        /// <summary>
        /// Для кеширования значений функции NeighbourhoodFunction
        /// </summary>
        double[] h = null;

        #endregion

        /// <summary>
        /// Параметр обучения
        /// </summary>
        public double LearningParam { get; set; }

        /// <summary>
        /// Параметр обучения не может стать меньше этого значения
        /// </summary>
        public double LearningParamMinimum { get; set; }

        /// <summary>
        /// Период обучения
        /// </summary>
        public int LearningParamPeriod { get; set; }

        /// <summary>
        /// Параметр окрестности
        /// </summary>
        public double NeighbourhoodParam { get; set; }

        /// <summary>
        /// Период окрестности
        /// </summary>
        public int NeighbourhoodParamPeriod { get; set; }

        /// <summary>
        /// Текущий номер шага обучения
        /// </summary>
        [System.ComponentModel.Category("Info")]
        public int Step { get; set; }

        /// <summary>
        /// Последняя достигнутая ошибка обучения
        /// </summary>
        [System.ComponentModel.Category("Info")]
        public double LastError { get; private set; }

        /// <summary>
        /// Тип структуры данных, являющихся входами
        /// </summary>
        [System.ComponentModel.Category("Info")]
        public SOMInput InputType { get; private set; }

        #region Training flags (Train)

        /// <summary>
        /// Во время обучения производить адаптацию батчами целиком (true) или поотдельности для каждой точки (false)
        /// </summary>
        public bool Batch { get; set; }

        /// <summary>
        /// Внутренние нейроны адаптируются только за счет обучений в соседстве (даже если точка извне попадает попала прямо на нейрон)
        /// </summary>
        [System.ComponentModel.Description("Interior neurons adjust only due to cooperation")]
        public bool InteriorLocked { get; set; }

        /// <summary>
        /// Внешние нейроны не адаптируются даже в случае соседства точки, близкой к ним (даже если точка извне попадает попала прямо на нейрон)
        /// </summary>
        [System.ComponentModel.Description("Exterior neurons do not adjust, even in case of cooperation")]
        public bool ExteriorLocked { get; set; }

        /// <summary>
        /// при инициализации, начальный размер сетки
        /// </summary>
        [System.ComponentModel.Description("Input space size of grid on initialization")]
        public double InitialRadius { get; set; }

        /// <summary>
        /// Вес угловых нейронов
        /// </summary>
        [System.ComponentModel.Category("Border")]
        public double CornerWeight { get; set; }

        /// <summary>
        /// Вес граничных нейронов
        /// </summary>
        [System.ComponentModel.Category("Border")]
        public double BorderWeight { get; set; }

        /// <summary>
        /// Use Kohonen rule against border effect
        /// </summary>
        [System.ComponentModel.Category("Border")]
        [System.ComponentModel.Description("Kohonen weighting rule against border effect")]
        public bool UseWeightRule { get; set; }

        /// <summary>
        /// Доля предыдущих весов при пакетном обучении (модификация Вегштейна)
        /// </summary>
        [System.ComponentModel.Category("Batch")]
        [System.ComponentModel.Description("Wegstein modification for convergence of batch training, 0 = no momentum")]
        public double Momentum { get; set; }
        #endregion

        /// <summary>
        /// Данные, которые были введены в ANN первыми
        /// </summary>
        public TrainData DefaultInput { get; set; }

        /// <summary>
        /// Объект, умеющий классифицировать
        /// </summary>
        public SOMClassify GrayClustering { get; set; }

        #region Init
        /// <summary>
        /// Инициализация сети с настройками по умолчанию
        /// Параметры подправляются в динамике обучения автоматически полагаясь на наиболее универсальные настройки,
        /// подходящии для большинства случаев
        /// </summary>
        public BasicSOM()
        {
            int width = 20;
            int height = 20;		  // Ширина и высота карты Кохонена
            int steps = 100;

            InputType = SOMInput.Raw3D;
            // DefaultSettings must run before Initialize, because it sets InitialRadius, which
            // Initialize reads to place the neurons.
            double radius = DefaultSettings(width, height);
            // For 20 x 20 the radius is 10 and the neighbourhood period is (int)(100 / ln 10) =
            // 43, so sigma falls to 10/e, about 3.7, by step 43.
            Initialize(
                3,		  // Размерность входных данных 
                width,		  // Ширина и высота карты Кохонена
                height,
                Topology.Rectangular, // Топология карты
                0.1,		  // Начальное значение параметра обучения  
                steps,        // Период обучения
                radius,	  // Начальное значение параметра 'эластичности'
                (int)(steps / Math.Log(radius)));  // Период эластичности

            GrayClustering = new SOMClassify(this);
            GrayZOrder = true;
        }

        /// <summary>
        /// Инициализация сети с настройками автоматической адаптации по умолчанию
        /// </summary>
        /// <param name="inputType">Тип граней</param>
        /// <param name="dimension">Размерность: 2-двумерные входЫ, 3-мерные входЫ и др.</param>
        /// <param name="width">Ширина решетки нейронов</param>
        /// <param name="height">Высота решетки нейронов</param>
        /// <param name="expectedSteps">Ожидаемое количество шагов обучения</param>
        public BasicSOM(SOMInput inputType, int dimension, int width, int height, int expectedSteps)
        {
            InputType = inputType;
            // As above, InitialRadius has to be set before Initialize runs.
            double radius = DefaultSettings(width, height);

            Initialize(
                dimension, // Размерность входных данных 
                width,		  // Ширина и высота карты Кохонена
                height,
                Topology.Rectangular, // Топология карты
                0.1,		  // Начальное значение параметра обучения  
                expectedSteps,        // Период обучения
                radius,	  // Начальное значение параметра 'эластичности'
                (int)(expectedSteps / Math.Log(radius)));  // Период эластичности

            GrayClustering = new SOMClassify(this);
            GrayZOrder = true;
        }

        private double DefaultSettings(int width, int height)
        {
            Batch = false;
            //если LearningParamMinimum разумно маленький, то достаточно продолжить обучение, чтобы из-за неустойчивой модификации карты улучшилась историческая ошибка
            LearningParamMinimum = 0.01;

            //Адаптация настроек параметров под размер сетки
            double radius = Math.Max(1, Math.Max(width, height) / 2);
            // The radius above is half the larger side, using integer division, and at least 1:
            // 21 x 15 gives 10.
            // An InitialRadius of 1 spreads the initial grid over the unit square.
            InitialRadius = 1;
            // Corner winners get 81 times and border winners 9 times the online step, which is
            // capped at 1. At step 0 with LearningParam 0.1, a border winner moves 0.9 of the way
            // and a corner winner moves all the way.
            CornerWeight = 9 * 9;
            BorderWeight = 9;
            Momentum = 0.1;
            UseWeightRule = true;
            return radius;
        }

        /// <summary>
        /// Initialize the network with given param values
        /// </summary>
        /// <param name="dimension">Размерность входных данных: 3 for Raw3d, 3*3 for NormalsCube</param>
        /// <param name="width">Ширина и высота карты Кохонена</param>
        /// <param name="height">Ширина и высота карты Кохонена</param>
        /// <param name="topology">Прямоугольная или шестиугольная структура сетки</param>
        /// <param name="learningParam">параметр обучения</param>
        /// <param name="learningParamPeriod">длительность обучения</param>
        /// <param name="neighbourhoodParam">параметр окрестности обучения</param>
        /// <param name="neighbourhoodParamPeriod">длительность обучения окрестности</param>
        private void Initialize(int dimension, int width, int height,
            Topology topology,
            double learningParam, int learningParamPeriod,
            double neighbourhoodParam, int neighbourhoodParamPeriod)
        {
            // A fixed seed gives a new map or a Reset the same initial jitter and the same
            // sequence of online shuffles for the same calls.
            r = new System.Random(123);

            Step = 0;			       // Шаг обучения

            if (dimension < 1) throw new System.ArgumentException("Dimension must be bigger than zero");
            if (width < 1) throw new System.ArgumentException("Width must be bigger than zero");
            if (height < 1) throw new System.ArgumentException("Height must be bigger than zero");

            W = new double[width, height][];

            Dimension = dimension;
            Width = width;
            Height = height;

            for (int i = 0; i < width; i++)
                for (int j = 0; j < height; j++)
                {
                    W[i, j] = new double[Dimension];
                    //Равномерно-сеточное распределение по квадрату InitialRadius, в [0.5 - InitialRadius/2 ; 0.5 + InitialRadius/2]
                    W[i, j][0] = InitialRadius * (1 + i) / (width + 1) + (0.5 - InitialRadius / 2);
                    if (dimension > 1) W[i, j][1] = InitialRadius * (1 + j) / (height + 1) + (0.5 - InitialRadius / 2);
                    // The third component is 0.5 plus a jitter of at most ±0.2 * InitialRadius /
                    // width, for example ±0.01 for width 20. Components beyond the third stay 0.
                    if (dimension > 2) W[i, j][2] = 0.5 + InitialRadius * (r.NextDouble() - 0.5) * (0.4 / width);
                }

            // These are stored before h is filled below, since NeighbourhoodFunction reads
            // NeighbourhoodParam, NeighbourhoodParamPeriod and Step.
            LearningParam = learningParam;			// Параметр обучения   
            LearningParamPeriod = learningParamPeriod;		// Период обучения
            NeighbourhoodParam = neighbourhoodParam;		// Параметр окрестности обучения
            NeighbourhoodParamPeriod = neighbourhoodParamPeriod;	// Период обучения окрестности


            // The radius is one third of the shorter side, but at least 3: 20 x 20 gives 6, and 6
            // x 30 gives 3.
            ReasonableUpdateDistance = Math.Max(Math.Min(Width, Height) / 3, 3);

            // A cached Gaussian per grid distance. Every distance used later is at most (Width -
            // 1) + (Height - 1), so Width + Height entries always suffice.
            h = new double[Width + Height];
            for (int i = 0; i < h.Length; i++)
                h[i] = NeighbourhoodFunction(i);
        }
        #endregion

        /// <summary>
        /// Обучение в режиме онлайн
        /// </summary>
        /// <param name="example">Передаваемый вектор из нашего решетчатого графа</param>
        /// <param name="metric">Метрическая функция, измеряющая степень близости нейрона до примера</param>
        /// <returns></returns>
        public double LearnOneExample(double[] example, MetricFunction metric)
        {
            //Поиск нейрона-победителя
            var winner = FindWinner(example, metric);

            //Модификация вектора весов для нейрона-победителя и всех близких
            double weight = 1;

            //Кохоненовский способ - модификация граничных и угловых нейронов с большим весом
            if (UseWeightRule)
            {
                // x means the winner is in the first or last column, and y means the first or last
                // row. Exactly one of them gives the border weight; both give the corner weight.
                bool x = (winner.X == 0 || winner.X == this.Width - 1);
                bool y = (winner.Y == 0 || winner.Y == this.Height - 1);
                if (x ^ y) weight = BorderWeight;
                if (x & y) weight = CornerWeight;
            }

            return AdjustNetwork(winner, example, weight);
        }

        /// <summary>
        /// Обучение сети
        /// </summary>
        /// <param name="Input">Входные данные</param>
        /// <param name="iterations">Количество итераций обучения</param>
        /// <param name="set">Направляющие точки, по которым производить обучение: все, только интерирные не касающиеся других граней, только граничные</param>
        /// <returns>Значение функционала ошибки обучения</returns>
        public double Train(TrainData Input, int iterations, TrainingSet set)
        {
            // Cleared here so that a Stop set before this call does not cancel the new run. The
            // loops check it before each point and each epoch.
            Stop = false;
            // Every Train starts with an empty winner cache and a window of Width + Height. No
            // grid distance reaches that value, so the first epoch is a full search.
            WinnerNeuronCache = true;

            ReasonableSearchDistance = Width + Height;
            LastHit = new Dictionary<double[], Point>();

            double res;
            if (Batch)
            {
                res = BatchTrain(Input, iterations, set);
            }
            else
            {
                res = OnlineTraining(Input, iterations, set);
            }
            // Switched off again so that FindWinner calls from outside training scan the whole map
            // and do not write LastHit.
            WinnerNeuronCache = false;
            LastError = res;
            return res;
        }

        #region Training with different settings

        /// <summary>
        /// Batch-learning (слои Кохонена используются с Lloyd cvantisation method (обработка блоком, а не по одной точке) )
        /// </summary>
        /// <param name="Input">Входные данные</param>
        /// <param name="iterations">Количество итераций обучения</param>
        /// <returns>Значение функционала ошибки обучения</returns>
        double BatchTrain(TrainData Input, int iterations, TrainingSet set)
        {
            int[] indeces;
            double lastError = 0;

            #region Transform constrained path training set to triangular
            if (set == TrainingSet.Both)
            {
                indeces = new int[Input.V.Length];
                for (int i = 0; i < indeces.Length; i++) indeces[i] = i;
            }
            else if (set == TrainingSet.Border)
            { indeces = Input.Border; }
            else
            { indeces = Input.Interior; }
            #endregion

            //Для каждого нейрона количество прилегающих к нему точек
            var rowsCount = new int[Width * Height + 1];

            //сумма координат точек нейрона
            double[] sumOfRows = new double[Dimension];
            //сумма всех точек, попадающих в нейрон
            double[,,] newNeurons = new double[Width, Height, Dimension];

            for (int i = 0; i < iterations && !Stop; i++)
            {
                // Sums and counts are rebuilt from scratch each epoch. Only W and the search
                // window carry over.
                Array.Clear(newNeurons, 0, newNeurons.Length);
                lastError = 0;
                CurrentMaxSearchDistance = 0;

                Array.Clear(rowsCount, 0, rowsCount.Length);//распределение всех точек  
                for (int count = 0; count < indeces.Length && !Stop; count++)
                {
                    var piece = Input.V[indeces[count]];

                    //Найдем нейрон-победителя
                    var winner = FindWinner(piece, Input.Metric);

                    // The slot index is X + Y * Width, the same layout that decodes the neuron
                    // below as (x % Width, x / Width). The last slot of rowsCount is never
                    // reached.
                    rowsCount[winner.X + winner.Y * Width]++;
                    //Для каждого dimension
                    for (int d = 0; d < Dimension; d++)
                    {
                        newNeurons[winner.X, winner.Y, d] += piece[d];
                    }
                    lastError += Input.Metric(W[winner.X, winner.Y], piece);
                }

                //проходимся по всем возможным нейронам
                for (int x = 0; x < Width * Height; x++)
                {
                    Array.Clear(sumOfRows, 0, Dimension);
                    Point neuron = new Point(x % Width, x / Width);

                    bool usekohonen = (neuron.X == 0 || neuron.X == this.Width - 1 ||
                                    neuron.Y == 0 || neuron.Y == this.Height - 1)
                                         && UseWeightRule;
                    double sumOfTrianglesPerNeuron = 0;
                    //Позиция соседних модифицируемый нейронов не дале d-1
                    int minX = Math.Max(0, neuron.X - ReasonableUpdateDistance);
                    int minY = Math.Max(0, neuron.Y - ReasonableUpdateDistance);
                    int maxX = Math.Min(Width - 1, neuron.X + ReasonableUpdateDistance);
                    int maxY = Math.Min(Height - 1, neuron.Y + ReasonableUpdateDistance);
                    //проходимся по всем нейронам, попадающим в сеть
                    for (int ix = minX; ix <= maxX; ix++)
                    {
                        int dX = Math.Abs(neuron.X - ix);
                        for (int iy = minY; iy <= maxY; iy++)
                        {
                            int index = ix + iy * Width;
                            int count = rowsCount[index];
                            // Neurons that won no point add nothing. If no neuron in range won a
                            // point, the sum stays 0 and this neuron keeps its weights.
                            if (count == 0) continue;

                            int dY = Math.Abs(neuron.Y - iy);

                            //for rectangular topology it is a square rule,
                            //for hexagonal topology it is a special rule: 
                            // -X-Y = Z, | X | + | Y | + | Z |'s minimum distance by cube surfaces will be a
                            // hexagonal model
                            int d = Math.Max(dX, dY);
                            if (NeighbourhodTopology == Topology.Hexagonal)
                            {
                                // The hexagonal distance adds the third cube axis |dx + dy| of the
                                // signed differences. An offset of (1, -1) stays at distance 1,
                                // while (1, 1) becomes 2.
                                d = Math.Max(d, Math.Abs(-(neuron.X - ix) - (neuron.Y - iy)));
                            }

                            // The range test comes after the hexagonal term, because the square
                            // window can hold neurons whose hexagonal distance exceeds the radius.
                            if (d > ReasonableUpdateDistance) continue;

                            double dif = h[d];
                            double weight_dif = 1;

                            //Кохоненовский способ - модификация граничных и угловых нейронов с большим весом
                            if (usekohonen)
                            {
                                bool edgeX = (ix == 0 || ix == this.Width - 1);
                                bool edgeY = (iy == 0 || iy == this.Height - 1);
                                if (edgeX ^ edgeY) weight_dif = BorderWeight;
                                // Border weight applies to any edge neighbour in range. Corner
                                // weight applies only to the corner neuron itself (d == 0), so a
                                // corner seen from another neuron keeps weight 1. Weighting is
                                // used only when the neuron being recomputed lies on the border.
                                if (edgeX & edgeY && d == 0) weight_dif = CornerWeight;
                            }
                            dif *= weight_dif;


                            // The denominator counts each point once per neighbour that won it,
                            // scaled by that neighbour's factor, so it matches the weighted
                            // coordinate sum below.
                            sumOfTrianglesPerNeuron += dif * count;

                            for (int k = 0; k < Dimension; k++)
                                sumOfRows[k] += newNeurons[ix, iy, k] * dif;
                        }
                    }

                    //нейрон без треугольников - не сдвигается вообще
                    if (sumOfTrianglesPerNeuron > 0)
                        //Для каждого нейрона пересчитываем веса: доля Momentum от предыдущих, остальное - от новой суммы
                        for (int k = 0; k < Dimension; k++)
                        {
                            // The new weight is Momentum times the old weight plus (1 - Momentum)
                            // times the neighbourhood-weighted mean of the points won nearby. With
                            // Momentum 0.1, an old value of 0.2 and a mean of 0.6, the result is
                            // 0.02 + 0.54 = 0.56. Batch mode never calls LearningFunction, so
                            // LearningParam plays no part here. This loop reads only newNeurons
                            // and rowsCount, not W, so updating neurons in place does not change
                            // the neurons visited later.
                            W[neuron.X, neuron.Y][k] = W[neuron.X, neuron.Y][k] * Momentum
                                + (sumOfRows[k] / sumOfTrianglesPerNeuron * (1 - Momentum));
                        }
                }

                // The next epoch searches around each cached winner only as far as the largest
                // winner jump of this epoch plus 5. In the first epoch nothing is cached yet, so
                // every point forces the maximum to Width + Height. The window therefore starts
                // narrowing from the second epoch.
                ReasonableSearchDistance = CurrentMaxSearchDistance + 5;

                LastError = lastError;
                NextIteration();
            }
            return lastError;
        }

        /// <summary>
        /// Online-learning (используется в классической SOM), сдвиг слоев сетки после добавления каждой точки (симметричной и несимметричной)
        /// </summary>
        /// <param name="Input">Входные данные</param>
        /// <param name="iterations">Количество итераций обучения</param>
        /// <returns>Значение функционала ошибки обучения</returns>
        double OnlineTraining(TrainData Input, int iterations, TrainingSet set)
        {
            int[] indeces;
            double lastError = 0;

            #region Transform constrained path training set to triangular
            if (set == TrainingSet.Both)
            {
                indeces = new int[Input.V.Length];
                for (int i = 0; i < indeces.Length; i++) indeces[i] = i;
            }
            else if (set == TrainingSet.Border)
            { indeces = Input.Border; }
            else
            { indeces = Input.Interior; }
            #endregion

            for (int i = 0; i < iterations && !Stop; i++)
            {
                lastError = 0;

                #region Reorder indices

                // A Fisher–Yates shuffle done in place. For Border and Interior the array belongs
                // to Input, so their order in Input changes too.
                for (int s = 0; s < indeces.Length; s++)
                {
                    int destIndex = r.Next(s, indeces.Length);
                    var s1 = indeces[destIndex];
                    indeces[destIndex] = indeces[s];
                    indeces[s] = s1;
                }
                #endregion

                CurrentMaxSearchDistance = 0;
                for (int s = 0; s < indeces.Length && !Stop; s++)
                {
                    // The epoch error is the sum of AdjustNetwork errors; points with a locked
                    // winner add 0.
                    lastError += LearnOneExample(Input.V[indeces[s]], Input.Metric);
                }

                ReasonableSearchDistance = CurrentMaxSearchDistance + 5;

                LastError = lastError;
                NextIteration();
            }
            return lastError;
        }

        #endregion

        /// <summary>
        /// Обработать следующую итерацию обучения, уменьшить параметры для обучения
        /// </summary>
        public void NextIteration()
        {
            // The radius only shrinks. It drops while the Gaussian at that distance is below 0.01,
            // that is, beyond about 3.03 sigma. Distance 0 gives 1, so the loop stops there at the
            // latest. With the 20 x 20 defaults (sigma 10, period 43), radius 6 first shrinks at
            // step 70.
            Step++;
            while (this.NeighbourhoodFunction(ReasonableUpdateDistance) < 0.01) ReasonableUpdateDistance--;

            // h is refilled for the new Step. Training reads only h, never NeighbourhoodFunction
            // directly.
            for (int i = 0; i < this.h.Length; i++)
                this.h[i] = NeighbourhoodFunction(i);

            if (OnProgress != null) OnProgress(new ANNProgressInfo { Step = Step, Error = LastError });
        }

        /// <summary>
        /// Для вычисления окрестности
        /// </summary>
        /// <param name="distance">Расстояние окрестности</param>
        /// <returns>Функция окрестности (вектор решетки нейронов)</returns>
        private double NeighbourhoodFunction(int distance)
        {
            //уменьшаем окрестность нейрона-победителя
            var currentNeighbourhoodParam = NeighbourhoodParam * Math.Exp(-(double)Step / NeighbourhoodParamPeriod);
            //функция Гаусса от расстояния до нейрона-победителя
            return Math.Exp(-(distance * distance) / (2 * currentNeighbourhoodParam * currentNeighbourhoodParam));
        }

        /// <summary>
        /// Обновить значение текущего вектора обучения
        /// </summary>
        /// <returns>Уменьшенное значение шага схождения</returns>
        private double LearningFunction()
        {
            //уменьшаем шаг схождения метода обучения кохонена
            var iterationLearningParam = LearningParam * Math.Exp(-Step / (double)LearningParamPeriod);
            // The rate decays as LearningParam * exp(-Step / period) and is floored. With 0.1 and
            // a period of 100 it is 0.037 at step 100, and it stays at 0.01 from step 231 on.
            return iterationLearningParam < LearningParamMinimum ? LearningParamMinimum : iterationLearningParam;
        }

        /// <summary>
        /// Обновление весов слоев нейронов
        /// </summary>
        /// <param name="winner">Координаты нейрона-победителя</param>
        /// <param name="example">Входные КООРДИНАТЫ сравнения</param>
        /// <returns>Суммарная величина отклонения весов от примера</returns>
        private double AdjustNetwork(Point winner, double[] example, double Weight)
        {
            // A locked winner changes no neuron and returns error 0, so such points add nothing to
            // the epoch error.
            if (ExteriorLocked && (winner.X == 0 || winner.Y == 0 || winner.X == Width - 1 || winner.Y == Height - 1)) return 0;
            // With InteriorLocked, only points won by border neurons train the map, although their
            // neighbourhood still reaches interior neurons.
            if (InteriorLocked && (winner.X != 0 && winner.Y != 0 && winner.X != Width - 1 && winner.Y != Height - 1)) return 0;

            double error = 0;

            //вершины окрестности... по соседям (окрестность как точка на прямой ограниченной размерами матрицы нейронов)
            int minx = winner.X - ReasonableUpdateDistance;
            int miny = winner.Y - ReasonableUpdateDistance;
            int maxx = winner.X + ReasonableUpdateDistance;
            int maxy = winner.Y + ReasonableUpdateDistance;

            //ее радиус не должен быть выше границ карты
            if (minx < 0) minx = 0;
            if (miny < 0) miny = 0;
            if (maxx >= Width) maxx = Width - 1;
            if (maxy >= Height) maxy = Height - 1;

            if (ExteriorLocked)
            {
                // Pulling a clipped bound in by one keeps the outermost rows and columns out of
                // the update loop. A window that does not reach the border is left as it is.
                if (minx == 0) minx++;
                if (miny == 0) miny++;
                if (maxx == Width - 1) maxx--;
                if (maxy == Height - 1) maxy--;
            }

            double adjusting = LearningFunction();
            // Capped at 1. Since h[d] is at most 1, a weight moves at most all the way to the
            // example and never past it.
            adjusting = Math.Min(1, adjusting * Weight);

            //модифицируем нейроны на ближних соседей
            for (int x = minx; x <= maxx; x++)
            {
                int dx = Math.Abs(x - winner.X);

                for (int y = miny; y <= maxy; y++)
                {
                    int dy = Math.Abs(y - winner.Y);

                    int dz = Math.Abs(-x - y - (-winner.X - winner.Y));
                    //dz учитывается для шестиугольной топологии
                    int d = Math.Max(dx, dy);
                    if (NeighbourhodTopology == Topology.Hexagonal) d = Math.Max(d, dz);

                    if (d > ReasonableUpdateDistance) continue;

                    //Будем модифицировать веса на d от нейрона
                    var weights = W[x, y];
                    for (int i = 0; i < Dimension; i++)
                    {
                        double dif = h[d] * (example[i] - weights[i]);
                        // The error is measured before the step: it is the sum of |h[d] * (example
                        // - weight)| over every updated neuron and component.
                        error += Math.Abs(dif);
                        weights[i] += adjusting * dif;
                    }
                }
            }
            return error;
        }

        /// <summary>
        /// Поиск нейрона, наиболее близкого к примеру
        /// </summary>
        /// <param name="example">Введенный пример</param>
        /// <param name="metric">Метрическая функция, измеряющая расстояние между точками</param>
        /// <returns>Координаты ближайшего нейрона</returns>
        public Point FindWinner(double[] example, MetricFunction metric)
        {
            #region Define search area
            int index_x = -1;
            int index_y = -1;
            double minDist = double.MaxValue;

            int fromX = 0;
            int toX = this.Width - 1;
            int fromY = 0;
            int toY = this.Height - 1;

            if (WinnerNeuronCache)
            {
                //Если у нас уже был пример запроса, то сузим область поиска
                if (LastHit.ContainsKey(example))
                {
                    var lastpoint = LastHit[example];
                    index_x = lastpoint.X;
                    index_y = lastpoint.Y;

                    var currentBestDist = metric(example, W[index_x, index_y]);
                    // The search starts from the previous winner's distance with a strict "<", so
                    // the previous winner is kept on ties. Neurons outside the window are never
                    // compared, so the result is the best only inside the window.
                    minDist = currentBestDist;

                    fromX = index_x - ReasonableSearchDistance; toX = index_x + ReasonableSearchDistance;
                    fromY = index_y - ReasonableSearchDistance; toY = index_y + ReasonableSearchDistance;

                    if (fromX < 0) fromX = 0;
                    if (fromY < 0) fromY = 0;
                    if (toX > this.Width - 1) toX = this.Width - 1;
                    if (toY > this.Height - 1) toY = this.Height - 1;
                }
            }
            #endregion

            #region Search for neuron in area
            for (int x = fromX; x <= toX; x++)
            {
                for (int y = fromY; y <= toY; y++)
                {
                    var dist = metric(example, W[x, y]);
                    // A strict "<" keeps the first neuron found on ties, scanning x in the outer
                    // loop and y in the inner one.
                    if (dist < minDist)
                    {
                        minDist = dist;
                        index_x = x;
                        index_y = y;
                    }
                }
            }
            #endregion

            var result = new Point(index_x, index_y);

            #region Move area window

            if (WinnerNeuronCache)
            {
                if (LastHit.ContainsKey(example))
                {
                    int dis = GetNeuronDistance(LastHit[example], result);
                    // A jump above 10 is counted one larger; for example, a jump of 12 counts as
                    // 13.
                    if (dis > 10)                       //при большом скачке победителя немного расширяем область поиска
                    { dis++; }
                    //update maximum search distance
                    CurrentMaxSearchDistance = Math.Max(CurrentMaxSearchDistance, dis);
                }
                else CurrentMaxSearchDistance = ReasonableSearchDistance;

                //Закешируем данные
                LastHit[example] = result;
            }

            #endregion

            return result;
        }

        /// <summary>
        /// Grid distance is Chebyshev max(dx, dy) on the rectangular grid. The hexagonal grid also
        /// takes |dx + dy|, so (0,0) to (1,1) is 1 on the rectangular grid and 2 on the hexagonal
        /// one.
        /// </summary>
        private int GetNeuronDistance(Point point, Point result)
        {
            int dx = Math.Abs(point.X - result.X);
            int dy = Math.Abs(point.Y - result.Y);
            int dz = Math.Abs(-point.X - point.Y - (-result.X - result.Y));
            int d = Math.Max(dx, dy);
            if (NeighbourhodTopology == Topology.Hexagonal) d = Math.Max(d, dz);

            return d;
        }

        /// <summary>
        /// Distance between two neurons on input space.
        /// </summary>
        public double GetInputSpaceNeuronDistance(int x1, int y1, int x2, int y2)
        {
            // Always Euclidean over all components, whatever metric the training data uses.
            var dist = 0.0;
            for (int i = 0; i < Dimension; i++)
            {
                var dim_dist = W[x1, y1][i] - W[x2, y2][i];
                dist += dim_dist * dim_dist;
            }
            return Math.Sqrt(dist);
        }

        public struct DistanceInfo
        {
            public double MinDistance;
            public double MaxDistance;
            public double AvgDistance;
        }
        public DistanceInfo GetDistanceInfo()
        {
            double min = double.MaxValue;
            double max = 0;
            double avg = 0;
            int count = 0;

            var table_x = (NeighbourhodTopology == Topology.Rectangular) ? dxR : dxH;
            var table_y = (NeighbourhodTopology == Topology.Rectangular) ? dyR : dyH;


            // Each neighbour pair is visited from both sides. On a 1 x 1 map no pair exists, so
            // MinDistance stays double.MaxValue and the other two stay 0.
            for (int x = 0; x < Width; x++)
                for (int y = 0; y < Height; y++)
                {
                    for (int i = 0; i < table_x.Length; i++)
                    {

                        int X = x + table_x[i];
                        int Y = y + table_y[i];
                        if (X < 0 || Y < 0 || X >= Width || Y >= Height) continue;

                        var distance = GetInputSpaceNeuronDistance(x, y, X, Y);
                        min = Math.Min(min, distance);
                        max = Math.Max(max, distance);
                        avg += distance;
                        count++;
                    }
                }

            if (count > 0)
                avg /= count;

            return new DistanceInfo { AvgDistance = avg, MinDistance = min, MaxDistance = max };
        }

        /// <summary>
        /// Возвращает ANN к состоянию в момент его создания
        /// </summary>
        public void Reset()
        {
            // Uses the current parameter values, not those from construction, and re-seeds the
            // generator, so unchanged values give the same starting map. Step returns to 0.
            Initialize(Dimension, Width, Height, this.NeighbourhodTopology, LearningParam, LearningParamPeriod,
                NeighbourhoodParam, NeighbourhoodParamPeriod);
            grayFaces = null;
        }

        /// <summary>
        /// Выполнить обучение с одним набором данных заданное количество эпох
        /// </summary>
        public void RunFor(int periods, TrainData inputData, TrainingSet set)
        {
            // Precache reads DefaultInput.Metric, so this must be set before GetGrayFaces can
            // precache.
            DefaultInput = inputData;
            Train(inputData, periods, set);
            grayFaces = null;
        }

        /// <summary>
        /// Выдать список дискретных уровней серого для триангулированной сетки
        /// </summary>
        public GrayFaces GetGrayFaces(TrainData inputData, List<int> triangles)
        {
            //Список кластеров грани
            int[] clusters;

            #region Cluster manually w/t triangulation
            // Once built, the result is returned unchanged, whatever inputData and triangles are
            // passed, until RunFor, Reset or Perturbate clears it.
            if (grayFaces == null)
            {
                // This runs only when LastHit exists but is empty, as after Perturbate. After
                // Train, LastHit already holds the winners; when it is null, nothing is precached.
                if (LastHit != null && LastHit.Count == 0)
                    //Если карта уже обучена - то вычислим отдельно позицию каждой точки
                    Precache(inputData.V);
                //Сформируем отображения точек
                GrayClustering.AutoClassify();

                grayFaces = new GrayFaces();
                grayFaces.TriangleToCluster = new Dictionary<int, int>();

                if (GrayClustering.Representants == null || GrayClustering.Representants.Count == 0)
                {
                    // With no clusters there are no representants, a single gray value 0 and an
                    // empty TriangleToCluster. This result is cached too.
                    grayFaces.Representants = new double[0][];
                    grayFaces.GrayValues = new double[] { 0 };
                    return grayFaces;
                }

                grayFaces.Representants = GrayClustering.Representants.Cast<SOMClassify.cluster>().Select(c => c.inppos[0]).ToArray();
                grayFaces.CalculateGrayFromRepresentants(GrayZOrder);

                // The cache is on during the loop, so FindWinner calls made here reuse and update
                // LastHit.
                WinnerNeuronCache = true;
                foreach (int t in triangles)
                {
                    clusters = inputData.TriangleToInputs(t).Select(i =>
                    {
                        // Input indices past the end of V fall into class 0.
                        if (i < inputData.V.Length) return GrayClustering.InputVectorToClass(inputData.V[i]);
                        else return 0;
                    }).ToArray();

                    //Для отфильтрованных данных классы берутся по исходным векторам треугольника
                    if (inputData is Raw3DFilteredDifferenceTrainData)
                    {
                        // For filtered data, the classes computed above are replaced by those of
                        // the triangle's original vectors.
                        var inputvectors = (inputData as Raw3DFilteredDifferenceTrainData).OriginalTriangleToInputVectors(t);
                        clusters = inputvectors.Select(v => GrayClustering.InputVectorToClass(v)).ToArray();
                    }

                    // A triangle with no inputs gets no entry in TriangleToCluster.
                    if (clusters.Length == 0) continue;
                    else if (clusters.Length > 2)
                    {
                        // Takes the majority of the first three: clusters[0] if it matches either
                        // of the others, otherwise clusters[1]. (2,5,5) gives 5; (2,2,5) and
                        // (2,5,2) give 2; (1,2,3) gives 2. One or two inputs take the first class.
                        grayFaces.TriangleToCluster[t] = !(clusters[0] != clusters[1] && clusters[0] != clusters[2]) ?
                            clusters[0] : clusters[1];
                    }
                    else
                        grayFaces.TriangleToCluster[t] = clusters[0];
                }
                WinnerNeuronCache = false;
            }

            #endregion

            return grayFaces;
        }

        #region ControllableANN members

        public System.Action<ANNProgressInfo> OnProgress { get; set; }

        /// <summary>
        /// This only raises the flag; training ends at its next check.
        /// </summary>
        void ControllableANN.Stop()
        {
            Stop = true;
        }
        #endregion

        /// <summary>
        /// Кеширует положения точек - чтобы не добавлять каждый раз на напрасный пересмотр всей карты
        /// </summary>
        internal void Precache(double[][] p)
        {
            // Precache itself leaves the winner cache switched on.
            WinnerNeuronCache = true;

            // Every point is searched over the full map, since LastHit starts empty. Afterwards
            // each point's winner is cached, and LastError holds the summed distance to the
            // winners.
            ReasonableSearchDistance = Width + Height;
            LastHit = new Dictionary<double[], Point>();

            var err = 0.0;
            CurrentMaxSearchDistance = Width + Height;
            foreach (var e in p)
            {
                var w = FindWinner(e, DefaultInput.Metric);
                err += DefaultInput.Metric(W[w.X, w.Y], e);
            }
            LastError = err;
        }

        /// <summary>
        /// Задать Z-ориентацию для определения серого
        /// </summary>
        public bool GrayZOrder { get; set; }

        /// <summary>
        /// Нарушить состояние сетки, сместить нейроны в разные стороны
        /// </summary>
        /// <param name="strength">Сила смещения</param>
        public void Perturbate(double strength)
        {
            // A fresh generator with the same seed on every call, separate from the training one.
            // Repeated calls apply the same offsets, each uniform in [-strength, strength).
            var r = new Random(123);
            for (int i = 0; i < Width; i++)
                for (int j = 0; j < Height; j++)
                    for (int k = 0; k < Dimension; k++)
                        W[i, j][k] += r.NextDouble() * strength * 2 - strength;
            grayFaces = null;
            // Clearing LastHit, rather than nulling it, makes the next search a full scan and lets
            // GetGrayFaces precache again.
            if (LastHit != null) LastHit.Clear();

        }
    }
}
