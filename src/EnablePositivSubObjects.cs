/*
 * Every frame, shows the listed objects when the WitchController's dandelion check passes and
 * hides them otherwise. The m_enable flag makes Enable and Disable act only on a state change, so
 * SetActive is not repeated each frame.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnablePositivSubObjects : MonoBehaviour {

	[SerializeField]
	private List<GameObject> m_PositivObjects;
	private bool m_enable = true;

	public void Enable()
	{
		if( !m_enable )
		{
			foreach( var m_obj in m_PositivObjects ){
				if( m_obj != null )
				{
					m_obj.SetActive( true );
				}
			}

			m_enable = true;
		}
	}

	public void Disable()
	{
		if( m_enable )
		{
			foreach( var m_obj in m_PositivObjects ){
				if( m_obj != null )
				{
					m_obj.SetActive( false );
				}
			}

			m_enable = false;
		}
	}

	/// <summary>
	/// Runs only while enabled, and leaves the list empty afterwards.
	/// </summary>
	public void DestroySub()
	{
		if( m_enable )
		{
			foreach( var m_obj in m_PositivObjects ){
				if( m_obj != null )
				{
					Destroy( m_obj );
				}
			}

			m_PositivObjects.Clear();

			m_enable = false;
		}
	}

	void Update()
	{
		if( WitchController.Instance != null && WitchController.Instance.CheckChangeDandelionState() )
		{
			Enable();
		}
		else
		{
			Disable();
		}
	}

}
