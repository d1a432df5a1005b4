/*
 * Recolors an avatar by setting shader color properties on its materials: skin on both the face
 * and body meshes, hair and eyes on the body only. Clothing is changed by swapping the body
 * material.
 */
using UnityEngine;

public class TestAvatar : MonoBehaviour
{
    public SkinnedMeshRenderer faceMesh;
    public SkinnedMeshRenderer bodyMesh;
	// Use this for initialization
	void Start ()
    {
		
	}


    public void changeSkinColor(Color col)
    {
        faceMesh.material.SetColor("_SkinColor", col);
        bodyMesh.material.SetColor("_SkinColor", col);
    }

    public void changeHairColor(Color col)
    {
        bodyMesh.material.SetColor("_HairColor", col);
    }

    public void changeEyeColor(Color col)
    {
        bodyMesh.material.SetColor("_EyeColor", col);
    }

    public void changeCloth(Material mat)
    {
        bodyMesh.material = mat;
    }
}
