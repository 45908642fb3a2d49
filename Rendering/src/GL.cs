/*
 * Draws trained networks and gray-level visualisations with OpenTK immediate-mode OpenGL.
 * GLBasicSOM and GLGNN compile their network into a display list once, in the constructor, and
 * replay it in Render. PrepareActivation finds the neurons that answer given inputs,
 * RenderActivated draws them as yellow points, and ClearSelection empties that selection.
 * GLGrayFace shades each face triangle by its cluster's gray and recompiles its list only when a
 * hash of the triangle-to-cluster map changes or after Scrap. GLGrayBox redraws a rotated grid of
 * gray cubes on every call, and both gray renderers switch lighting off while drawing and back on
 * afterwards.
 */
namespace Rendering {

	using System;
	using global::OpenTK.Graphics.OpenGL;
	using Tools;


	/// <summary>
	/// Base renderer whose Render and Dispose do nothing; subclasses override the parts they need.
	/// </summary>
	public class GLDrawable : IDisposable {

		public virtual void Render() {
		
		}

		public virtual void Dispose() {
		}
	
	}


	/// <summary>
	/// Adds selection hooks to the base renderer; here they are empty no-ops.
	/// </summary>
	public class GLSelectable : GLDrawable {

		public virtual void ClearSelection() {
		}

		public virtual void PrepareActivation(System.Collections.Generic.IEnumerable<double[]> Inputs) {
		}

		public virtual void RenderActivated() { 
		}

	}
	
	public class GLGrayFace : IDisposable {
		GLDisplayList verticesList = null;
		/// <summary>
		/// Hash of the map the current list was built from; -1 makes the next Render rebuild.
		/// </summary>
		long lastHash = -1;

		/// <summary>
		/// The hash covers only TriangleToCluster, not vertices or GrayValues, so call this when
		/// those change to force a rebuild.
		/// </summary>
		public void Scrap() {
			lastHash = -1;
		}

		public void Render(VRMLFaceModel faceModel, SOMS.GrayFaces gf) {
			if (gf == null || faceModel == null || gf.Representants.Length == 0)
				return;
		
			GL.Disable(EnableCap.Lighting);

			// Mixes every pair in enumeration order; overflow wraps in C#'s default unchecked
			// context. Example: a single pair 0→2 gives 1*13 + 0 + 0 + 246 = 259.
			long hash = 1;
			foreach (var pair in gf.TriangleToCluster) {
				hash = hash * 13 + (hash>>16) + pair.Key*7 + pair.Value*123;
			}

			if (hash != lastHash) {
				// The old list is freed before a new one is compiled in its place.
				if (verticesList != null) {
					verticesList.Dispose();
					verticesList = null;
				}

				verticesList = new GLDisplayList();

				verticesList.Begin();
				GL.Begin(BeginMode.Triangles);
				for (int i = 0; i < faceModel.Triangles.Count; i++) {
					Triangle t = faceModel.Triangles[i];
					double gray = 0;
					// Every triangle must map to a cluster index below GrayValues.Length;
					// otherwise the triangles and the list are closed and lighting turned back on
					// before this throws.
					if (gf.TriangleToCluster.ContainsKey(i) && gf.GrayValues.Length > gf.TriangleToCluster[i]) {
						gray = gf.GrayValues[gf.TriangleToCluster[i]];
					}
					else {
						GL.End();
						verticesList.End();
						GL.Enable(EnableCap.Lighting);
						throw new Exception("Triangle not clustered!");
					}
					
					Vector3D x = faceModel.Vertices[t.Index1];
					Vector3D y = faceModel.Vertices[t.Index2];
					Vector3D z = faceModel.Vertices[t.Index3];

					// All three vertices get the same gray, so each triangle is flat-shaded.
					GL.Color3(gray, gray, gray);
					GL.Vertex3(x.ToGLVector3());
					GL.Color3(gray, gray, gray);
					GL.Vertex3(y.ToGLVector3());
					GL.Color3(gray, gray, gray);
					GL.Vertex3(z.ToGLVector3());
				}
				GL.End();
				verticesList.End();
				// The hash is stored only after a full build; after the exception above, lastHash
				// is unchanged, so the next call rebuilds and disposes the partial list.
				lastHash = hash;
				// The freshly compiled list is replayed with Call, the same as in the cached
				// branch.
				verticesList.Call();
			}
			else {
				verticesList.Call();
			}

			GL.Enable(EnableCap.Lighting);
		}

		public void Dispose() {
			if (verticesList != null) {
				verticesList.Dispose();
				verticesList = null;
			}
		}
	}

	public static class Vector3DExtension {
		public static OpenTK.Vector3 ToGLVector3(this Vector3D self) {
			return new OpenTK.Vector3(self.X, self.Y, self.Z);
		}
	}

	public static class Vector3Extension {
		/// <summary>
		/// Widens each float component to double.
		/// </summary>
		public static double[] ToArray(this OpenTK.Vector3 v) {
			return new double[] { v.X, v.Y, v.Z };
		}

	}

	/// <summary>
	/// Redraws every cube on each Render call; nothing is cached.
	/// </summary>
	public class GLGrayBox : IDisposable {

		public void Render(VRMLFaceModel faceModel, SOMS.GrayBox gb) {
			if (gb == null || faceModel == null)
				return;

			GL.Disable(EnableCap.Lighting);

			// The translate–rotate–translate sequence turns the grid about the centre of the unit
			// cube (0.5, 0.5, 0.5); PopMatrix restores the caller's matrix.
			GL.PushMatrix();
			GL.Translate(0.5, 0.5, 0.5);
			GL.Rotate(-gb.rotX, OpenTK.Vector3d.UnitX);
			GL.Rotate(-gb.rotY, OpenTK.Vector3d.UnitY);
			GL.Translate(-0.5, -0.5, -0.5);
			
			GL.Begin(BeginMode.Quads);

			// Side must exceed 2*Padding. Example: Side 10 and Padding 1 give segment 0.125, beg
			// -0.125 and border 0.03125. Cell 1 therefore starts at 0, and the padding cells 0 and
			// 9 lie just outside [0, 1].
			double segmentSize = 1.0 / (gb.Side - 2 * gb.Padding);
			double beg = -gb.Padding * segmentSize;
			double border = segmentSize / 4.0;

			for (int x = 0; x < gb.Side; x++) {
				for (int y = 0; y < gb.Side; y++) {
					for (int z = 0; z < gb.Side; z++) {
						double g = gb.GetGray(x, y, z);
						// Near-zero grays are skipped, so empty cells draw nothing.
						if (g < 0.001)
							continue;

						Cube(beg + x * segmentSize + border, beg + y * segmentSize + border, beg + z * segmentSize + border, segmentSize - 2 * border, g);
					}
				}
			}
			GL.End();
			
			GL.Enable(EnableCap.Lighting);
			GL.PopMatrix();
		}


		/// <summary>
		/// Emits six quads and so must run inside the GL.Begin(Quads) opened by Render. Each face
		/// is darkened by its own offset, with the front brightest, so the faces stay apart with
		/// lighting off.
		/// </summary>
		private void Cube(double x, double y, double z, double side, double g) {

			// LEFT #1
			GL.Color3(g - 0.05, g - 0.05, g - 0.05);
			GL.Normal3(-1, 0, 0);
			GL.Vertex3(x + 0, y + 0, z);
			GL.Vertex3(x + 0, y + side, z);
			GL.Vertex3(x + 0, y + side, z + side);
			GL.Vertex3(x + 0, y + 0, z + side);

			// FRONT #2
			GL.Color3(g , g , g );
			GL.Normal3(0, 0, -1);
			GL.Vertex3(x, y, z);
			GL.Vertex3(x + side, y, z);
			GL.Vertex3(x + side, y + side, z);
			GL.Vertex3(x, y + side, z);
			
			// BACK #3
			GL.Color3(g - 0.1, g - 0.1, g - 0.1);
			GL.Normal3(0, 0, 1);
			GL.Vertex3(x + side, y, z + side);
			GL.Vertex3(x + 0, y, z + side);
			GL.Vertex3(x + 0, y + side, z + side);
			GL.Vertex3(x + side, y + side, z + side);

			// TOP #4
			GL.Color3(g - 0.02, g - 0.02, g - 0.02);
			GL.Normal3(0, 1, 0);
			GL.Vertex3(x, y + side, z);
			GL.Vertex3(x + side, y + side, z);
			GL.Vertex3(x + side, y + side, z + side);
			GL.Vertex3(x, y + side, z + side);

			// BOTTOM #5
			GL.Color3(g-0.08, g-0.08, g-0.08);
			GL.Normal3(0, -1, 0);
			GL.Vertex3(x + side, y + 0, z);
			GL.Vertex3(x + 0, y + 0, z);
			GL.Vertex3(x + 0, y + 0, z + side);
			GL.Vertex3(x + side, y + 0, z + side);

			// RIGHT #6
			GL.Color3(g - 0.07, g - 0.07, g - 0.07);
			GL.Normal3(1, 0, 0);
			GL.Vertex3(x + side, y + 0, z);
			GL.Vertex3(x + side, y + 0, z + side);
			GL.Vertex3(x + side, y + side, z + side);
			GL.Vertex3(x + side, y + side, z);
		}

		public void Dispose() {
		}
	}

	/// <summary>
	/// The display list is a snapshot of the weights at construction; later training is not shown
	/// until a new instance is made.
	/// </summary>
	public class GLBasicSOM : GLSelectable {
		GLDisplayList list;
		SOMS.BasicSOM som;
		public SOMS.BasicSOM Som { get { return som; } private set { som = value; } }

		System.Collections.Generic.List<System.Drawing.Point> selectedNeurons = new System.Collections.Generic.List<System.Drawing.Point>();
		System.Collections.Generic.List<OpenTK.Vector3> selectedNeuronPositions = new System.Collections.Generic.List<OpenTK.Vector3>();
		
		public GLBasicSOM(SOMS.BasicSOM som) {
			list = new GLDisplayList();
			list.Begin();
			// RawRender runs between Begin and End, so its GL calls are recorded into the list.
			RawRender(som);
			list.End();
			Som = som;
		}

		public void RawRender(SOMS.BasicSOM som) {

			var distInf = som.GetDistanceInfo();

			double distRange = distInf.MaxDistance - distInf.MinDistance;
			// If all distances are equal, a range of 1 avoids dividing by zero and every edge gets
			// the gradient's start colour.
			if (distRange == 0)
				distRange = 1;

			// Maps 0..1 from red to dark blue. For example, 0 gives (255, 0, 0), 0.5 gives (128,
			// 0, 50) and 1 gives (0, 0, 100).
			Func<double, System.Drawing.Color> gradient = (x) => System.Drawing.Color.FromArgb(
				255 - (int)(x * 255), 0, (int)(x * 100)
			);

			Func<double, System.Drawing.Color> h = (d) => gradient((d - distInf.MinDistance) / distRange);

			GL.Begin(BeginMode.Lines);

			// Neighbour offsets depend on the topology; offsets that land off the grid are dropped
			// by the bounds check below.
			var dx = som.NeighbourhodTopology == SOMS.BasicSOM.Topology.Rectangular ? SOMS.BasicSOM.dxR : SOMS.BasicSOM.dxH;
			var dy = som.NeighbourhodTopology == SOMS.BasicSOM.Topology.Rectangular ? SOMS.BasicSOM.dyR : SOMS.BasicSOM.dyH;

			for (int i = 0; i < som.Width; i++) {
				for (int j = 0; j < som.Height; j++) {
					for (int d = 0; d < dx.Length; d++) {
						int x = i + dx[d];
						int y = j + dy[d];
						if (x >= 0 && x < som.Width && y >= 0 && y < som.Height) {
							GL.Color3(h(som.GetInputSpaceNeuronDistance(i, j, x, y)));
							// Vertex3 with a weight array uses its first three components as the
							// position, so weights need at least three.
							GL.Vertex3(som.W[i, j]);
							GL.Vertex3(som.W[x, y]);
						}
					}
				}
			}

			GL.End();

			// Neurons are drawn as green points over the edges.
			GL.Begin(BeginMode.Points);
			GL.Color3(System.Drawing.Color.Green);
			for (int i = 0; i < som.Width; i++) {
				for (int j = 0; j < som.Height; j++) {
					GL.Vertex3(som.W[i, j]);
				}
			}
			GL.End();
		
		}

		public override void Render() {
			if (list != null)
				list.Call();
		}

		/// <summary>
		/// Replaces any earlier selection with one winner per input; duplicate winners are kept.
		/// </summary>
		public override void  PrepareActivation(System.Collections.Generic.IEnumerable<double[]> Inputs) {
			selectedNeurons.Clear();
			selectedNeuronPositions.Clear();

			foreach (var input in Inputs) {
				System.Drawing.Point p = Som.FindWinner(input, SOMS.TrainData.DefaultMetric);
				selectedNeurons.Add(p);
				// Positions are copied now, so RenderActivated needs no access to the network.
				selectedNeuronPositions.Add(new OpenTK.Vector3((float)Som.W[p.X, p.Y][0], (float)Som.W[p.X, p.Y][1], (float)Som.W[p.X, p.Y][2]));
			}
		}

		public override void RenderActivated() {
			if (selectedNeuronPositions.Count > 0) {
				GL.PointSize(4);
				GL.Begin(BeginMode.Points);
				GL.Color3(System.Drawing.Color.Yellow);
				foreach (var v in selectedNeuronPositions) {
					GL.Vertex3(v);
				}
				GL.End();
			}
		}

		public override void ClearSelection() {
			selectedNeuronPositions.Clear();
			selectedNeurons.Clear();
		}

		public override void Dispose() {
			if (list != null) {
				list.Dispose();
				list = null;
			}
		}
	}

	/// <summary>
	/// Like GLBasicSOM, the list is compiled once in the constructor and does not track later
	/// changes to the graph.
	/// </summary>
	public class GLGNN : GLSelectable {
		GLDisplayList list;
		SOMS.GrowingNeuralGas gnn;
		public SOMS.GrowingNeuralGas GNN { get { return gnn; } private set { gnn = value; } }

		System.Collections.Generic.List<int> selectedNeurons = new System.Collections.Generic.List<int>();
		System.Collections.Generic.List<OpenTK.Vector3> selectedNeuronPositions = new System.Collections.Generic.List<OpenTK.Vector3>();
		
		public GLGNN(SOMS.GrowingNeuralGas gnn) {
			list = new GLDisplayList();
			list.Begin();
			RawRender(gnn);
			list.End();
			GNN = gnn;
		}

		public void RawRender(SOMS.GrowingNeuralGas gnn) {
			GL.Begin(BeginMode.Lines);
			GL.Color3(System.Drawing.Color.Red);
			// Each vertex's edges are drawn to the vertex at the other end; weights supply the
			// first three coordinates.
			foreach (var v in gnn.V) {
				foreach (var edge in v.E) {
					var w = edge.Opposite(v);
					GL.Vertex3(v.W);
					GL.Vertex3(w.W);
				}
			}
			GL.End();
			GL.Begin(BeginMode.Points);
			GL.Color3(System.Drawing.Color.Green);
			foreach (var v in gnn.V) {
				GL.Vertex3(v.W);
			}
			GL.End();
		}

		public override void Render() {
			if (list != null)
				list.Call();
		}

		public override void  PrepareActivation(System.Collections.Generic.IEnumerable<double[]> Inputs) {
			selectedNeurons.Clear();
			selectedNeuronPositions.Clear();

			foreach (var input in Inputs) {
				// FindBest2 returns indices into V, and each returned neuron is marked, so one
				// input can select several points.
				var p = GNN.FindBest2(input, SOMS.TrainData.DefaultMetric);
				selectedNeurons.AddRange(p);
				for (int i = 0; i < p.Length; i++) {
					var W = GNN.V[p[i]].W;
					selectedNeuronPositions.Add(new OpenTK.Vector3((float)W[0], (float)W[1], (float)W[2]));
				}
			}
		}

		public override void RenderActivated() {
			if (selectedNeuronPositions.Count > 0) {
				GL.PointSize(4);
				GL.Begin(BeginMode.Points);
				GL.Color3(System.Drawing.Color.Yellow);
				foreach (var v in selectedNeuronPositions) {
					GL.Vertex3(v);
				}
				GL.End();
			}
		}

		public override void ClearSelection() {
			selectedNeuronPositions.Clear();
			selectedNeurons.Clear();
		}

		/// <summary>
		/// Releases the compiled list; Render then draws nothing because list is null.
		/// </summary>
		public override void Dispose() {
			if (list != null) {
				list.Dispose();
				list = null;
			}
		}
	}
}
