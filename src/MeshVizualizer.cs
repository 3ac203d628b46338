using UnityEngine;

/// <summary>
/// Mesh visualizer
/// </summary>
public class MeshVizualizer : MonoBehaviour
{
    #region Variables

    /// <summary>
    /// Reference to this game object's mesh
    /// </summary>
    Mesh mesh;

    /// <summary>
    /// Reference to vertex positions array
    /// </summary>
    Vector3[] vertices;

    /// <summary>
    /// Reference to vertex normals array
    /// </summary>
    Vector3[] normals;

    /// <summary>
    /// Reference to vertex tangents array
    /// </summary>
    Vector4[] tangents;   

    /// <summary>
    /// Offset value
    /// </summary>
    [Tooltip("Vertex offset size")]
    public float offset = 0.01f;

    /// <summary>
    /// Size of the lines drawn
    /// </summary>
    [Tooltip("Line draw size")]
    public float scale = 0.1f;

    /// <summary>
    /// Flag to show normals
    /// </summary>
    [Tooltip("Show or hide normals")]
    public bool showNormals = true;

    /// <summary>
    /// Flag to show tangents
    /// </summary>
    [Tooltip("Show or hide tangents")]
    public bool showTangents = true;

    /// <summary>
    /// Flag to show binormals
    /// </summary>
    [Tooltip("Show or hide binormals")]
    public bool showBinormals = true;
    #endregion

    #region Unity functions

    /// <summary>
    /// Renders editor helpers to the screen
    /// </summary>
    void OnDrawGizmos()
    {
        // get reference to our mesh filter
        MeshFilter meshFilter = GetComponent<MeshFilter>();
        // if not null
        if(meshFilter)
        {
            // get reference to our mesh
            Mesh mesh = meshFilter.sharedMesh;

            // if we found our mesh
            if(mesh)
            {
                // if our meshes array is not already referencing our copy
                if(mesh != this.mesh)
                {
                    // set our reference
                    this.mesh = mesh;
            
                    // copy the original verts, normals and tangents to our editor copes
                    this.vertices = mesh.vertices;
                    // The arrays are refetched only when a different mesh is assigned, since each
                    // read of vertices, normals or tangents returns a new copy. Later changes to
                    // the same mesh's data aren't drawn until the reference changes.
                    this.normals = mesh.normals;
                    // ShowTangentSpace reads normals for every vertex, so the mesh must carry
                    // normals. Tangents may be shorter or empty; those vertices get the
                    // normal-only gizmo. Each tangent's w, ±1 in Unity meshes, is passed
                    // separately as the binormal sign, because the Vector3 conversion drops it.
                    // Lines start pushed out along the normal by offset. They are not normalized,
                    // so their length is scale times the world-space vector length, and
                    // TransformDirection ignores object scale.
                    this.tangents = mesh.tangents;
                }
                
                // show tangents
                ShowTangentSpace(mesh);
            }
        }      
    }

    #endregion

    #region Class functions   

    /// <summary>
    /// Displays a visualization of tangent space at each vertex of the mesh.
    /// x: Red, y: Green, z: Blue
    /// </summary>
    /// <param name="mesh">the mesh to display the tangent space of</param>
    void ShowTangentSpace(Mesh mesh)
    {
        // for each vertex
        for(int i = 0; i < vertices.Length; i++)
        {
            // if we have tangent data 
            if(i < tangents.Length)
            {
                // show tangent space
                ShowTangentSpace(transform.TransformPoint(vertices[i]), transform.TransformDirection(normals[i]),
                    transform.TransformDirection(tangents[i]), tangents[i].w);
            }
            else
            {
                // show tangent space
                ShowTangentSpace(transform.TransformPoint(vertices[i]), transform.TransformDirection(normals[i]));
            }
        }
    }

    /// <summary>
    /// Shows the actual tangent space.
    /// X: Red, Y: Green, Z: Blue
    /// </summary>
    /// <param name="vertex">vertex to start from</param>
    /// <param name="normal">direction of normal</param>
    /// <param name="tangent">direction of tangent</param>
    /// <param name="binormalSign">direction of binormal</param>
    void ShowTangentSpace(Vector3 vertex, Vector3 normal, Vector3 tangent, float binormalSign)
    {
        // change vertex to the offset position
        vertex += normal * offset;

        // if we are showing normals
        if(showNormals)
        {
            // green for normals
            Gizmos.color = Color.green;

            // draw a line in the direction of our normal * scale
            Gizmos.DrawLine(vertex, vertex + normal * scale);
        }

        // if we are showing tangents
        if(showTangents)
        {
            // red for tangents
            Gizmos.color = Color.red;

            // draw a line in the direction of our tangent * scale
            Gizmos.DrawLine(vertex, vertex + tangent * scale);
        }

        // if we are showing binormals
        if(showBinormals)
        {
            // calc binormal
            Vector3 binormal = Vector3.Cross(normal, tangent) * binormalSign;

            // blue for binormals
            Gizmos.color = Color.blue;

            // draw a line in the direction of our binormal * scale
            Gizmos.DrawLine(vertex, vertex + binormal * scale);
        }
    }

    /// <summary>
    /// Shows the tangent space using normals only.
    /// x: red, y: green, z: blue
    /// </summary>
    /// <param name="vertex">the vertex to draw from</param>
    /// <param name="normal">the normal to draw in the direction of</param>
    void ShowTangentSpace(Vector3 vertex, Vector3 normal)
    {
        // if we are displaying our normals
        if(showNormals)
        {
            // change our applied vertex to the offset position
            vertex += normal * offset;
            
            // green for normals
            Gizmos.color = Color.green;

            // draw our line in the direction of the normal
            Gizmos.DrawLine(vertex, vertex + normal * scale);
            
            // red for tangents
            Gizmos.color = Color.red;
        }
    }
    #endregion
}
