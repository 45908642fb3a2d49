using System;
using OpenTK.Graphics.OpenGL;

namespace Rendering
{
    /// <summary>
    /// Wraps one GL display list id; one list per instance.
    /// </summary>
    public class GLDisplayList : IDisposable
    {
        bool assigned = false;

        public int list;

        /// <summary>
        /// Static because GL allows only one list under compilation at a time across all instances.
        /// </summary>
        static bool ListStarted = false;
        static GLDisplayList startedBy = null;

        public void Begin()
        {
            // An unfinished compile, from any instance, is closed and that instance's list is
            // deleted before a new one starts.
            if (ListStarted)
            {
                GL.EndList();
                GL.DeleteLists(startedBy.list, 1);
                startedBy.list = 0;
                ListStarted = false;
            }
            // A list compiled earlier by this instance is replaced, so it is deleted too.
            if (list > 0) GL.DeleteLists(list, 1);

            list = GL.GenLists(1);
            assigned = true;
            GL.NewList(list, ListMode.Compile);
            startedBy = this;

            ListStarted = true;
        }

        public void End()
        {
            if (ListStarted)
            {
                GL.EndList();
                ListStarted = false;
            }
        }

        public void Call()
        {
            if (assigned)
            {
                GL.CallList(list);
            }
        }

        public void Dispose()
        {
            if (ListStarted) GL.EndList();
            ListStarted = false;

            // GenLists never returns 0 for a valid list, so 0 marks nothing to delete.
            if (list > 0)
            {
                GL.DeleteLists(list, 1);
                list = 0;
            }
        }
    }
}
