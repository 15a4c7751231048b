/*
 * Writes reference data for a fixed set of game prefabs into a vanilla-art-reference folder under
 * the given output path. For each prefab it records meshes and every float, range, color and
 * texture property of its materials. For prefabs with an ItemDrop it also saves the inventory icon
 * as a PNG and renders the item's attach model with a temporary orthographic camera and
 * directional light. A missing prefab, attach child or enabled renderer throws an exception. In
 * that case audit.json is not written, because it is saved only after every prefab is processed.
 */
using Jotunn.Managers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace HearthTable;

internal static class VanillaArtAudit {
    internal static void Capture(string output) {
        string root=Path.Combine(output,"vanilla-art-reference");Directory.CreateDirectory(root);
        string[] prefabs={"Sausages","Bread","LoxPie","CookedDeerMeat","WolfMeatSkewer","HoneyGlazedChicken","MeatPlatter","MushroomOmelette",
            "CookedEgg","SeekerAspic","DeerStew","BlackSoup","OnionSoup","Salad","BloodPudding","MisthareSupreme","RoastedCrustPie",
            "Pancakes","BakedPoteitr","Mushroom","MushroomMagecap","Carrot","Lingonberry","wood_beam"};
        var records=new List<object>();
        var cameraObject=new GameObject("HT_VanillaAuditCamera");
        var camera=cameraObject.AddComponent<Camera>();camera.orthographic=true;camera.clearFlags=CameraClearFlags.SolidColor;
        camera.nearClipPlane=.1f;camera.farClipPlane=30;camera.aspect=1;
        var lightObject=new GameObject("HT_VanillaAuditLight");var light=lightObject.AddComponent<Light>();
        light.type=LightType.Directional;light.intensity=1.1f;
        lightObject.transform.rotation=Quaternion.Euler(35,-40,0);RenderSettings.ambientLight=new(.55f,.55f,.55f);
        // The camera and light go in the finally block, so a failed capture leaves neither behind.
        try {
        foreach(string n in prefabs) {
            // Every name must resolve. Prefabs without an ItemDrop still get mesh and material
            // records, but no icon or model image.
            GameObject prefab=PrefabManager.Instance.GetPrefab(n);if(!prefab)throw new($"Missing audited reference {n}");
            var item=prefab.GetComponent<ItemDrop>();
            if(item) {
                var sprite=item.m_itemData.m_shared.m_icons[0];Texture2D src=sprite.texture;
                // The sprite's texture is blitted to a temporary render texture that is made
                // active, so ReadPixels can copy just the sprite's rectangle from it. The
                // previously active render texture is restored afterwards.
                var rt=RenderTexture.GetTemporary(src.width,src.height);var previous=RenderTexture.active;Graphics.Blit(src,rt);RenderTexture.active=rt;
                Rect rect=sprite.textureRect;var tex=new Texture2D((int)rect.width,(int)rect.height,TextureFormat.RGBA32,false);
                tex.ReadPixels(rect,0,0);tex.Apply();File.WriteAllBytes(Path.Combine(root,$"{n}-icon.png"),tex.EncodeToPNG());
                UnityEngine.Object.DestroyImmediate(tex);RenderTexture.active=previous;RenderTexture.ReleaseTemporary(rt);
            }
            var materials=new List<object>();
            // Includes inactive children, and Distinct keeps a material shared by several
            // renderers to a single record.
            foreach(Material m in prefab.GetComponentsInChildren<Renderer>(true).SelectMany(x=>x.sharedMaterials).Where(x=>x).Distinct()) {
                var props=new Dictionary<string,object>();Shader sh=m.shader;
                for(int i=0;i<sh.GetPropertyCount();i++) {
                    string name=sh.GetPropertyName(i);string type=sh.GetPropertyType(i).ToString();
                    // Properties of any other type, such as vectors, are not recorded.
                    if(type=="Float"||type=="Range")props[name]=m.GetFloat(name);
                    else if(type=="Color")props[name]=m.GetColor(name).ToString();
                    else if(type=="Texture") {
                        Texture tex=m.GetTexture(name);
                        props[name]=tex?new{name=tex.name,width=tex.width,height=tex.height,filter=tex.filterMode.ToString(),
                            scale=m.GetTextureScale(name).ToString(),offset=m.GetTextureOffset(name).ToString()}:null;
                    }
                }
                materials.Add(new{material=m.name,shader=sh.name,properties=props});
            }
            var filters=prefab.GetComponentsInChildren<MeshFilter>(true).Where(x=>x.sharedMesh).Select(x=>new{
                name=x.name,mesh=x.sharedMesh.name,vertices=x.sharedMesh.vertexCount,readable=x.sharedMesh.isReadable,
                triangles=x.sharedMesh.isReadable?x.sharedMesh.triangles.Length/3:-1,bounds=x.sharedMesh.bounds.ToString()}).ToArray();
            records.Add(new{prefab=n,item=item?item.m_itemData.m_shared.m_name:"",meshes=filters,materials});
            if(item) {
                Transform attach=prefab.transform.Find("attach");if(!attach)throw new($"No attach on audited food {n}");
                var preview=UnityEngine.Object.Instantiate(attach.gameObject);preview.SetActive(true);
                try {
                // The preview is placed at 12000 on each axis before it is measured. Only enabled
                // renderers count, and their bounds are merged into one box.
                preview.transform.position=new(12000,12000,12000);var mr=preview.GetComponentsInChildren<Renderer>().Where(x=>x.enabled).ToArray();
                if(mr.Length==0)throw new($"No active renderer {n}");Bounds b=mr[0].bounds;
                foreach(var r in mr)b.Encapsulate(r.bounds);
                cameraObject.transform.position=b.center+new Vector3(1.4f,3.8f,2.8f);cameraObject.transform.LookAt(b.center);
                // Orthographic size is half the visible height and is set to 0.72 of the largest
                // box extent, so a 0.5 by 0.3 by 0.4 box gives 0.36, a view 0.72 high.
                camera.orthographicSize=Mathf.Max(b.size.x,Mathf.Max(b.size.y,b.size.z))*.72f;
                var tex=CuisineArt.RenderTransparent(camera,512);File.WriteAllBytes(Path.Combine(root,$"{n}-model.png"),tex.EncodeToPNG());
                UnityEngine.Object.DestroyImmediate(tex);
                } finally {UnityEngine.Object.DestroyImmediate(preview);}
            }
        }
        File.WriteAllText(Path.Combine(root,"audit.json"),JsonConvert.SerializeObject(records,Formatting.Indented));
        } finally {UnityEngine.Object.DestroyImmediate(cameraObject);UnityEngine.Object.DestroyImmediate(lightObject);}
    }
}
