/*
 * Spawns 1000 copies of a prefab at random positions and gives each its own color through a
 * MaterialPropertyBlock, with instancing switched on for the shared material.
 */
using UnityEngine;

public class SimpleGPUInstancingExample : MonoBehaviour
{
    void Awake()
    {
        //What it takes in your shader to make use of GPU Instancing
        //1.Add the following options at the end of your pragma 
        //surface statement 
        //#pragma surface surf Lambert addshadow nolightmap 
        //                                 vertex:vert exclude_path:deferred
        //2. If you need access to the per-instance values, add the 
        //#pragma multi_compile_instancing 
        //   option and use the UNITY_INSTANCING_CBUFFER_START and
        //   UNITY_INSTANCING_CBUFFER_END macros in your shader
        InstancedMaterial.enableInstancing = true;

        //1000 instanced meshes using the same Material, but with
        //different positions and color values.
        int Range = 5;
        for (int I = 0; I < 1000; I++)
        {
            
            // The integer Random.Range excludes its maximum, so x and z fall in -5..4 and y,
            // lifted by Range, falls in 0..9.
            Transform  T = Instantiate(Prefab,
                new Vector3(Random.Range(-Range, Range)
                    , Range + Random.Range(-Range, Range),
                    Random.Range(-Range, Range))
                , Quaternion.identity);
            // A fresh block for each object keeps each color separate, and setting it on the
            // renderer overrides _Color without creating a copy of the material.
            MaterialPropertyBlock _propBlock = new MaterialPropertyBlock();
            
            //Pass Color property values
            Color Color = new Color(Random.Range(0.0f, 1.0f), Random.Range(0.0f, 1.0f), Random.Range(0.0f, 1.0f));
            _propBlock.SetColor("_Color", Color);
            
            //Pass MaterialPropertyBlock to pre intance gameObjects:
            T.GetComponent<MeshRenderer>().SetPropertyBlock(_propBlock);
        }
    }

    //The actual Prefeb to be instanced
    public Transform Prefab;
    /// <summary>
    /// Instancing is enabled on this material in Awake.
    /// </summary>
    public Material InstancedMaterial;
    
}
