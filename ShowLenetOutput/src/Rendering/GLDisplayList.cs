/*
 * Wraps one OpenGL display list: Begin generates a list id and starts compiling GL calls into it,
 * End closes the recording, Call replays the compiled list and Dispose deletes it. The static
 * ListStarted and startedBy fields are shared by all instances because OpenGL can compile only one
 * list at a time.
 */
using System;
using OpenTK.Graphics.OpenGL;

namespace Rendering
{
    public class GLDisplayList: IDisposable
    {
        bool assigned = false;
        public int list = 0;

        static bool ListStarted = false;
        static GLDisplayList startedBy = null;
        public void Begin()
        {
            // A list that another instance, or this one, left open is ended and deleted here,
            // because NewList cannot be called while a list is still compiling.
            if (ListStarted)
            {
                GL.EndList();
                GL.DeleteLists(startedBy.list, 1);
                startedBy.list = 0;
                ListStarted = false;
            }
            // A list recorded earlier by this instance is replaced, so it is deleted too.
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
      	    if(ListStarted) GL.EndList();
		    ListStarted = false;
	
            if (list > 0)
            {
                GL.DeleteLists(list, 1);
                list = 0;
            }
        }
    }
}
