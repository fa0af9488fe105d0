/*
 * Builds a 25 by 25 ProBuilder plane, moves this object along a Perlin noise path above it, and
 * colours the plane face nearest to the object blue. Start makes the mesh and points the main
 * camera at it. Update moves the object, repaints the previous face white, searches every face for
 * the closest centre and paints that one. FaceCenter gives that search its face centres by
 * averaging vertices.
 */
using ProBuilder2.Common;
using UnityEngine;

public class HighlightNearestFace : MonoBehaviour
{
    public float travel = 50f, speed = .2f;

    pb_Object target;
    pb_Face nearest;

    void Start()
    {
        // Each side of the plane is travel units long and is cut into 25 parts, which gives 625
        // quad faces.
        target = pb_ShapeGenerator.PlaneGenerator(travel, travel, 25, 25, Axis.Up, false);
        target.SetFaceMaterial(target.faces, pb_Constant.DefaultMaterial);
        target.transform.position = new Vector3(travel * .5f, 0f, travel * .5f);
        target.ToMesh();
        target.Refresh();

        Camera cam = Camera.main;
        cam.transform.position = new Vector3(25f, 40f, 0f);
        cam.transform.localRotation = Quaternion.Euler(new Vector3(65f, 0f, 0f));
    }

    void Update()
    {
        float x = Time.time * speed;
        // Perlin noise returns values around 0..1, so the object wanders over about 0..travel on X
        // and Z at a fixed height of 2; the Z sample uses x + 1 so the two axes do not move
        // together.
        Vector3 pos = new Vector3(Mathf.PerlinNoise(x, x) * travel, 2f, Mathf.PerlinNoise(x + 1f, x + 1f) * travel);
        transform.position = pos;

        if (target == null)
        {
            Debug.LogWarning("Missing the ProBuilder Mesh target!");
            return;
        }
        // Face vertices are stored in the mesh's local space, so the object's position is moved
        // into that space before any distances are measured.
        Vector3 posIn = target.transform.InverseTransformPoint(transform.position);

        // reset last nearest
        if(nearest != null)
            target.SetFaceColor(nearest, Color.white);

        int faces = target.faces.Length;
        float leastDistance = float.PositiveInfinity;
        // Starting from faces[0] means the plane must have at least one face; the loop then keeps
        // the face with the strictly smallest distance, so on a tie the earlier face wins.
        nearest = target.faces[0];
        for (int i = 0; i < faces; i++)
        {
            float dist = Vector3.Distance(posIn, FaceCenter(target, target.faces[i]));
            if (dist < leastDistance)
            {
                leastDistance = dist;
                nearest = target.faces[i];
            }
        }

        target.SetFaceColor(nearest, Color.blue);
        // Colour changes are only written to the mesh after RefreshColors.
        target.RefreshColors();
    }

    /// <summary>
    /// Adds up the positions of the face's distinct vertices and divides by how many there are, so
    /// a quad with corners at (0,0,0), (2,0,0), (0,0,2) and (2,0,2) gives (1,0,1).
    /// </summary>
    Vector3 FaceCenter(pb_Object pb, pb_Face face)
    {
        Vector3[] verts = pb.vertices;
        Vector3 com = Vector3.zero;
        int[] indices = face.distinctIndices;
        for (int i = 0; i < indices.Length; i++)
        {
            com.x += verts[indices[i]].x;
            com.y += verts[indices[i]].y;
            com.z += verts[indices[i]].z;
        }

        float div = indices.Length;
        com.x /= div;
        com.y /= div;
        com.z /= div;

        return com;
    }
}
