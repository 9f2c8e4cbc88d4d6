/*
 * Keeps one map model under this transform for each helicopter in HelicopterDataController. It
 * follows three sigslot signals: a profile update rebuilds every model, a created helicopter adds
 * one model, and a removed helicopter destroys the model whose ID matches.
 */
using UnityEngine;
using System.Collections.Generic;

public class GlobeHelicopterRenderer : MonoBehaviour
{
	List<HelicopterMapObject> m_helicopters = new List<HelicopterMapObject>(16);

    /// <summary>
    /// The instance is assigned in Start, so Instance returns null until this object's Start has
    /// run.
    /// </summary>
    static GlobeHelicopterRenderer g_instance = null;
    public static GlobeHelicopterRenderer Instance()
    {
        return g_instance;
    }

	void Start()
	{
        g_instance = this;
		SigslotController.RegisterSlot( this, "OnProfileUpdated" );
        SigslotController.RegisterSlot( this, "OnHelicopterCreated" );
        SigslotController.RegisterSlot( this, "OnHelicopterRemoved" );

		// The first build is called directly, because no profile signal has arrived before the
		// slots are registered.
		OnProfileUpdated();
	}

	void OnDestroy()
	{
		SigslotController.UnRegisterSlot( this, "OnProfileUpdated" );
        SigslotController.UnRegisterSlot( this, "OnHelicopterCreated" );
        SigslotController.UnRegisterSlot( this, "OnHelicopterRemoved" );
	}

	void OnProfileUpdated()
	{
		for( int i = 0; i < m_helicopters.Count; ++i )
		{
			// Every existing model is destroyed before the rebuild, so helicopters are never
			// duplicated.
			Destroy( m_helicopters[i].gameObject );
		}

		m_helicopters.Clear();

        HelicopterDataController heliController = HelicopterDataController.Instance();
        for (int i = 0; i < heliController.GetNumHelicopters(); ++i)
        {
			CreateHelcopter(heliController.GetHelicopterByIndex(i));
		}
	}

    void OnHelicopterCreated(HelicopterData helicopter)
    {
		CreateHelcopter(helicopter);
    }

	void OnHelicopterRemoved( HelicopterData helicopter )
	{
		for( int i = 0; i < m_helicopters.Count; ++i )
		{
			// Models are matched by helicopter ID. Only the first match is removed, and the break
			// stops the loop right after RemoveAt.
			if( m_helicopters[i].GetHelicopterID() == helicopter.GetID() )
			{
				Destroy( m_helicopters[i].gameObject );
				m_helicopters.RemoveAt( i );
				break;
			}
		}
	}

	public void CreateHelcopter(HelicopterData helicopter)
	{
		// The prefab path is built from the helicopter's model name under the Resources folder.
		// After parenting, localScale is reset to one.
		GameObject helicopterModelPrefab = Resources.Load("Frontend15/HelicopterModels/" + helicopter.m_modelName, typeof(GameObject)) as GameObject;		
		GameObject helicopterModel = Instantiate(helicopterModelPrefab) as GameObject;
		helicopterModel.transform.parent = transform;
		helicopterModel.transform.localScale = Vector3.one;
		
		HelicopterMapObject heliObject = helicopterModel.GetComponent<HelicopterMapObject>();
		heliObject.Init(helicopter);
		m_helicopters.Add(heliObject);
	}
}
