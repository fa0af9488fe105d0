// Stand-in for ProBuilder2.Common (ProBuilder package): a generated plane of quad faces with
// vertices, face indices and per-vertex colours.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ProBuilder2.Common
{
    public enum Axis { Right, Left, Up, Down, Forward, Backward }

    public class pb_Face
    {
        public int[] distinctIndices;
        public Material material;
    }

    public static class pb_Constant
    {
        public static Material DefaultMaterial => new Material(Shader.Find("Standard"));
    }

    public class pb_Object : MonoBehaviour
    {
        public pb_Face[] faces = new pb_Face[0];
        public Vector3[] vertices = new Vector3[0];
        public Color[] colors = new Color[0];
        // The colours last written to the mesh by RefreshColors.
        public Color[] meshColors = new Color[0];

        public void SetFaceMaterial(IEnumerable<pb_Face> faces, Material material)
        {
            foreach (pb_Face face in faces) face.material = material;
        }

        public void SetFaceColor(pb_Face face, Color color)
        {
            foreach (int index in face.distinctIndices) colors[index] = color;
        }

        /// <summary>
        /// Refresh does nothing in this stub and ToMesh only copies the colours, whereas ProBuilder
        /// rebuilds the mesh in them.
        /// </summary>
        public void ToMesh() => meshColors = colors.ToArray();
        public void Refresh() { }
        public void RefreshColors() => meshColors = colors.ToArray();
    }

    public static class pb_ShapeGenerator
    {
        // A width by height plane on the XZ plane, centred on its object, cut into quad faces.
        public static pb_Object PlaneGenerator(float width, float height, int widthCuts, int heightCuts, Axis axis, bool smooth)
        {
            // axis and smooth are ignored here, so the plane always lies on XZ; ProBuilder orients
            // the plane by axis.
            pb_Object pb = new GameObject("Plane").AddComponent<pb_Object>();
            List<Vector3> vertices = new List<Vector3>();
            List<pb_Face> faces = new List<pb_Face>();
            float w = width / widthCuts, h = height / heightCuts;
            for (int x = 0; x < widthCuts; x++)
            {
                for (int z = 0; z < heightCuts; z++)
                {
                    float x0 = x * w - width / 2, z0 = z * h - height / 2;
                    int first = vertices.Count;
                    vertices.Add(new Vector3(x0, 0, z0));
                    vertices.Add(new Vector3(x0 + w, 0, z0));
                    vertices.Add(new Vector3(x0, 0, z0 + h));
                    vertices.Add(new Vector3(x0 + w, 0, z0 + h));
                    faces.Add(new pb_Face { distinctIndices = new[] { first, first + 1, first + 2, first + 3 } });
                }
            }
            pb.vertices = vertices.ToArray();
            pb.faces = faces.ToArray();
            pb.colors = Enumerable.Repeat(Color.white, vertices.Count).ToArray();
            pb.meshColors = pb.colors.ToArray();
            return pb;
        }
    }
}
