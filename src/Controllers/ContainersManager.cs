/*
 * Singleton that builds one component pool per prefab in Awake and hands out pooled containers,
 * mesh containers and part cloners through static getters, which need that Awake to have run
 * first.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Controllers{
	class ContainersManager : MonoBehaviour
	{
		public static ContainersManager INSTANCE;
		public GameObject ContainerPrefab;
		public GameObject ContainerMeshPrefab;
		public GameObject PartClonerPrefab;
		ComponentPool<Container> containerPool;
		ComponentPool<MeshContainer> containerMeshPool;
		ComponentPool<Cloner> partClonersPool;

		void Awake()
		{
			// A second instance only logs an error and leaves its own pools unbuilt, so the static
			// getters always use the first instance.
			if(INSTANCE == null)
			{
				INSTANCE = this;
				containerPool=new ComponentPool<Container>(ContainerPrefab);
				containerMeshPool=new ComponentPool<MeshContainer>(ContainerMeshPrefab);
				partClonersPool=new ComponentPool<Cloner>(PartClonerPrefab);
			}
			else
				Debug.LogError($"{this} already has an instance!");
		}

		public static Container GET_CONTAINER()
		{
			return INSTANCE.containerPool.GetObj();
		}

		public static MeshContainer GET_MESH_CONTAINER()
		{
			return INSTANCE.containerMeshPool.GetObj();
		}

		public static Cloner GET_PART_CLONER()
		{
			return INSTANCE.partClonersPool.GetObj();
		}

	}
}
