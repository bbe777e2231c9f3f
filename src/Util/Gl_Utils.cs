/*
 * Draws immediate-mode GL lines and coloured quads given in screen pixels. Each call pushes the
 * matrix, binds pass 0 of the material, loads an orthographic projection and divides each point by
 * the screen size to map it into 0 to 1, then pops the matrix. A null material logs an error and
 * nothing is drawn.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Util
{
public class GL_Utils
{
    
    public GL_Utils()
    {
    }
    public static void GL_Lines(Vector3[] vectors, Color color, Material glMaterial)
    {
        // A zero offset draws each point at its own pixel position.
        GL_Lines(vectors, Vector3.zero, color, glMaterial);
    }

//We'll use this function to display the line
    public static void GL_Lines(Vector3[] vectors, Vector3 offset, Color color, Material glMaterial)
    {
        if (glMaterial == null)
        {
            Debug.LogError("Please Assign a material on the inspector");
            return;
        }
        GL.PushMatrix();
        glMaterial.SetPass(0);

        GL.LoadOrtho();

        GL.Color(color);

        GL.Begin(GL.LINES);
        // GL.LINES joins vertices in pairs, so four points draw two separate segments.
        foreach(Vector3 v in vectors)
        {
            Vector3 vPoint = v + offset;
            // On a 1920 by 1080 screen, pixel (960, 540) maps to (0.5, 0.5), the centre; z is
            // dropped.
            var vClip = new Vector3(vPoint.x / Screen.width, vPoint.y / Screen.height, 0);
            GL.Vertex(vClip);
        }
        GL.End();

        GL.PopMatrix();
    }

    public static void GL_Quads(Dictionary<Color, List<Vector3>> quads, Material glMaterial)
    {
        if (glMaterial == null)
        {
            Debug.LogError("Please Assign a material on the inspector");
            return;
        }
        GL.PushMatrix();
        glMaterial.SetPass(0);

        GL.LoadOrtho();

        GL.Begin(GL.QUADS);

        // Each list is drawn in its key's colour, with every four vertices forming one quad.
        foreach(Color c in quads.Keys)
        {
            GL.Color(c);
            foreach(Vector3 v in  quads[c])
            {
                var vClip = new Vector3(v.x / Screen.width, v.y / Screen.height, 0);
                GL.Vertex(vClip);
            }
        }

        GL.End();

        GL.PopMatrix();
    }

}

}
