using UnityEngine;

/// <summary>
/// Spawns a separate trigger object that switches this character on only while a player is inside
/// its box; the character itself starts inactive.
/// </summary>
public class CharacterCulling : MonoBehaviour
{
	public Vector2 BoxSize;
	public LayerMask PlayerLayer;
	public float WaitTime;
	[ReadOnlyInPlayMode]
	public GameObject Collided;
	public int CullingLayer = 14;

    // Use this for initialization
    public void Start ()
    {
		//Criando o objeto
		GameObject obj = new GameObject();
		obj.name = "Culling Character->" + gameObject.name;
		obj.transform.position = transform.position;
		obj.layer = CullingLayer;
		//Adicionando os códigos que fazem culling dele
		CharacterCullingBox c = obj.AddComponent<CharacterCullingBox>();
		//Enviando para o objeto inventado para desativar/ativar
		c.Initialize(gameObject,BoxSize, PlayerLayer);
    }

}
