/*
 * Lays out one road piece. Setup applies the environment's road material, scatters random crack
 * decals inside each crack volume, then batches the children. On Start, any vehicle whose collider
 * box overlaps the piece's obstacle span on a blocked side is killed, and the world's last
 * position for that side is moved past the obstacle. Gizmos mark the span in the editor.
 */
using UnityEngine;

public class RoadPiece : GameEntity {

    public MeshRenderer[] roadMeshRends;
    public bool randomSide;
    
    [Header("Cracks")]
    public MeshFilter crackTemplate;
    public Transform[] crackVolumes;
    public ChunkType type;

    [Header("Obstacles")]
    public bool obstacleLeft;
    public bool obstacleRight;
    public float obstacleStart;
    public bool allowCarGeneration = true;
    public bool allowParking = true;
    public float crackMinSize = 0.8f;
    public float crackMaxSize = 1.5f;
    public float crackHeight = -0.03f;
    public float obstacleEnd = 10f;
    [Header("Conditions of spawning")]
    [Range(0f, 1f)]
    public float chanceOfSpawning = 1f;
    
    public override void Setup() {
        if (The.world.currentEnvironment.roadMaterial) {
            foreach (MeshRenderer meshrend in roadMeshRends) {
                meshrend.sharedMaterial = The.world.currentEnvironment.roadMaterial;
            }
        }

        // Cracks are parented to this piece before BatchChildren runs, so they are already its
        // children when batching happens.
        GenerateCracks();
        The.world.BatchChildren(gameObject);
    }

    void Start() {
        foreach (Vehicle vehicle in The.world.vehicles) {
            if (!vehicle.skin.boxCollider) { continue; }
            Vector3 vehPos = vehicle.transform.position;
            Vector3 vehSize = vehicle.skin.boxCollider.size * 0.5f;
            // Tests z overlap between the vehicle's half-length extent and the span from
            // obstacleStart to obstacleEnd. Example: piece at z=100, start 0, end 10, vehicle at
            // z=112 with half-size 3 spans 109 to 115 and overlaps.
            if ((vehPos.z + vehSize.z) > (transform.position.z + obstacleStart) && (vehPos.z - vehSize.z) < (transform.position.z + obstacleEnd)) {
                // Multiplying by the sign of localScale.x swaps sides on a mirrored piece, so
                // obstacleLeft then catches vehicles at positive x.
                if ((obstacleLeft && vehPos.x * Mathf.Sign(transform.localScale.x) < 0) || (obstacleRight && vehPos.x * Mathf.Sign(transform.localScale.x) > 0)) {
                    // Stores the obstacle end plus the vehicle's half length; in the example 110 +
                    // 3 = 113.
                    if (vehPos.x < 0) The.world.lastLeftSidePosition = transform.position.z + obstacleEnd + vehSize.z;
                    else The.world.lastRightSidePosition = transform.position.z + obstacleEnd + vehSize.z;

                    vehicle.Kill();
                }
            }
        }
    }

    void GenerateCracks() {
        // Clones copy the inactive state and are only shown once fully placed.
        crackTemplate.gameObject.SetActive(false);

        foreach (Transform crackVolume in crackVolumes) {
            // Integer Range excludes the maximum, so each volume gets 5 to 9 cracks.
            int cracksToGenerate = Random.Range(5, 10);
            for (int i = 0; i < cracksToGenerate; i++) {
                MeshFilter crack = Instantiate(crackTemplate);
                crack.transform.SetParent(transform);
                Vector3 crackPosition = Rennotra.Math.Rand.RandomInsideTransform(crackVolume);
                // Height is fixed relative to the piece, replacing the volume's random y.
                crackPosition.y = transform.position.y + crackHeight;
                crack.transform.position = crackPosition;
                crack.transform.localScale = Vector3.one * Random.Range(crackMinSize, crackMaxSize);
                crack.transform.rotation = Quaternion.Euler(0, Random.Range(0, 360), 0);

                crack.sharedMesh = The.world.currentEnvironment.crackMeshes[Random.Range(0, The.world.currentEnvironment.crackMeshes.Length)];
                if (The.world.currentEnvironment.crackMaterial) crack.GetComponent<MeshRenderer>().sharedMaterial = The.world.currentEnvironment.crackMaterial;

                crack.gameObject.isStatic = true;
                crack.gameObject.SetActive(true);
            }
        }
    }

    void OnDrawGizmos() {
        Gizmos.color = Color.green;
        Vector3 markerSize = new Vector3(6f, 0.1f, 0.1f);
        Gizmos.DrawCube(transform.position + new Vector3(0f, 0f, obstacleStart), markerSize);
        Gizmos.DrawCube(transform.position + new Vector3(0f, 0f, obstacleEnd), markerSize);
    }
}
