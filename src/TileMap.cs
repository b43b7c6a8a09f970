using UnityEngine;

public class TileMap : MonoBehaviour
{

	// Use this for initialization
	void Start () {
        // BuildMesh is empty, so starting this component has no visible effect.
        BuildMesh();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void BuildMesh() { 
    
    }
}
