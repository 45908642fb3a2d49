/*
 * Parses a recursive text dump into a tree of nodes. Each node holds either child nodes in Next or
 * a flat array of numbers in Value. LoadFromFile reads a tag line and recurses once per child, so
 * the stream is consumed strictly in document order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;

namespace ShowLenetOutput
{
    class LenetOutput
    {
        /// <summary>
        /// Numbers are parsed with '.' as the decimal separator, whatever the current culture.
        /// </summary>
        static NumberFormatInfo nfi = new NumberFormatInfo { NumberDecimalSeparator = "." };

        // this is level for the n-th dimension
        public int Dimension { get; set; }
        public List<LenetOutput> Next { get; set; }
        public double[] Value { get; set; }

        private bool ReadListOfValues { get; set; }

        public LenetOutput this[int index] { get { return Next[index]; } set { Next[index] = value; } }

        public static LenetOutput FromFile(string filename)
        {
            var lo = new LenetOutput();
            using (StreamReader fs = new StreamReader(filename))
            {
                lo.LoadFromFile(fs);
            }

            return lo;
        }
        public void LoadFromFile(StreamReader sr )
        {
            string tag = sr.ReadLine();
            while (!sr.EndOfStream && tag == "") tag = sr.ReadLine();

            // An "x" tag is followed by a count line and then that many children. When the first
            // child is a "[]" array, this node takes that child's values, reads no further
            // children and keeps the count from the "x" line as Dimension. For example, "x", "1",
            // "[]", "0.5 2" gives Dimension 1 and Value {0.5, 2}.
            if (tag == "x") // list of x => one line contains how many lines will follow after it
            {
                this.Dimension = int.Parse(sr.ReadLine());
                LenetOutput temp = new LenetOutput();
                temp.LoadFromFile(sr);
                if (temp.ReadListOfValues)
                {
                    this.Next = null;
                    this.Value = temp.Value;
                }
                else
                {
                    this.Next = new List<LenetOutput>();
                    this.Next.Add(temp);
                    for (int i = 1; i < this.Dimension; i++)
                    {
                        temp = new LenetOutput();
                        temp.LoadFromFile(sr);
                        this.Next.Add(temp);
                    }
                }
            }
            // Values are split on spaces and tabs with empty entries dropped. A tag other than "x"
            // or "[]" leaves the node with Dimension 0 and no children or values.
            if (tag == "[]") // array ... reads ONE line that has all the values
            {
                this.ReadListOfValues = true;
                var vals = sr.ReadLine();
                var strValues = vals.Split(" \t".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                this.Dimension = strValues.Length;

                this.Next = null;
                this.Value = new double[this.Dimension];
                for (int i = 0; i < this.Dimension; i++)
                {
                    this.Value[i] = double.Parse(strValues[i], nfi);
                }
            }
        }
    }
}
