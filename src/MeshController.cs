/*
 * Builds a mesh on this object from a list of marker transforms, treating them as a polygon fanned
 * from the first vertex. Vertex positions are offsets from this object divided by the absolute
 * scale of a scale object. UVs map those offsets into 0 to 1, with optional flips. The mesh is
 * built in Start and rebuilt in LateUpdate whenever a mirrored vertex reports a move. Update pins
 * this object to a fixed z.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class MeshController : MonoBehaviour
{
  public float z;
  
  public Transform scaleObject;
  public List<Transform> vertexes;
  
  public bool xFlipUV;
  public bool yFlipUV;

  //FIELDS
  private MeshFilter _meshFilter;
  private MeshRenderer _meshRenderer;
  private bool _updateMesh;
  
  private List<MeshVertex> _meshVertexes = new List<MeshVertex>();

  private List<Vector3> _vertices = new List<Vector3>();
  private List<Vector2> _uvs = new List<Vector2>();
  private List<int> _triangles = new List<int>();

  private int _generateMeshCounter=0;

  //METHODS
  public void GenerateMesh (bool clear = true, bool vert = true, bool uvs = true, bool triangles = true)
  {
    Mesh m = _meshFilter.mesh;
    Renderer r = _meshRenderer.renderer;
    
    if (clear)
      m.Clear();

    if (vert)
      m.vertices = _Vertices();

    if (uvs)
      m.uv = _UVS();

    if (triangles)
      m.triangles = _Triangles();
  }
  
  private Vector3 BaseScale(Vector3 scale)
  {
    return new Vector3( System.Math.Abs( scale.x ), System.Math.Abs( scale.y ), System.Math.Abs( scale.z ) );
  }
  
  private void OnUpdateVertexPosition()
  {
    _updateMesh = true;
  }
  
  private void _InitVertexes()
  {
    _meshVertexes.Clear();
    _vertices.Clear();
    foreach( Transform vertex in vertexes) {
      MeshVertex mv = vertex.GetComponent<MeshVertex>();
      _meshVertexes.Add( mv );
      // These offsets are provisional, because _Vertices replaces them with scaled ones before any
      // mesh data is set.
      _vertices.Add(vertex.position - transform.position);
      // Only vertices with a mirror vertex trigger rebuilds, and those rebuilds refresh only
      // vertex positions.
      if (mv.mirrorVertex != null)
        mv.mirrorVertex.onUpdatePosition += OnUpdateVertexPosition;
    }
  }

  private Vector3[] _Vertices()
  {
    _vertices.Clear();
    
    Vector3 s = BaseScale(scaleObject.localScale);
    
    float xScale = s.x;
    float yScale = s.y;

    foreach( MeshVertex vertex in _meshVertexes) {
      Vector3 v = vertex.transform.position - transform.position;
      
      // Offsets are expressed in units of the scale object's absolute size.
      v.x /= xScale;
      v.y /= yScale;
      
      _vertices.Add( v );
    }
    
    return _vertices.ToArray();
  }
  
  private Vector2[] _UVS()
  {
    _uvs.Clear();
    
    Vector3 s = BaseScale(scaleObject.localScale);
    
    float xScale = s.x;
    float yScale = s.y;
    
    // This reads _vertices, so it must run after _Vertices. Example: with a scale of 2 on x and an
    // offset of 1, the stored x is 0.5, which becomes 1, then 2, then a UV of 1. An offset of -1
    // maps to a UV of 0.
    for (int i=0, count=_vertices.Count; i<count; ++i) {

      Vector3 v = _vertices[i];
      
      v.x *= xScale;
      v.y *= yScale;
      v += s/2;
      
      if (xFlipUV)
        v.x = xScale - v.x;
      
      if (yFlipUV)
        v.y = yScale - v.y;
      
      v.x /= xScale;
      v.y /= yScale;
      
      _uvs.Add( v );
    }

    return _uvs.ToArray();
  }
  
  private int[] _Triangles()
  {
    _triangles.Clear();

    // Fan triangulation around vertex 0: four vertices give the triangles 1,2,0 and 2,3,0, and
    // fewer than three vertices give none.
    for (int cur=0; cur < _vertices.Count; ++cur) {
      if (cur >= 2) {
        _triangles.Add(cur-1);
        _triangles.Add(cur);
        _triangles.Add(0);
      }
    }

    return _triangles.ToArray();
  }

  #region Mono support
  private void Awake()
  {
    _meshFilter = GetComponent<MeshFilter>();
    _meshRenderer = GetComponent<MeshRenderer>();
  }
  
  private void Start()
  {
    // Without a scale object, the parent transform is used.
    if (scaleObject == null)
      scaleObject = transform.parent;
    
    _InitVertexes();
    
    GenerateMesh();
  }
  
  private void Update()
  {
    Vector3 position = transform.position;
    position.z = this.z;
    transform.position = position;
  }

  private void LateUpdate()
  {
    if (_updateMesh ) {
      // Only vertex positions change, so the existing UVs and triangles are kept.
      GenerateMesh(false, true, false, false);
      _updateMesh = false;
    }
  }
  #endregion
}
