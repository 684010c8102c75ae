/*
 * Gathers objects under one manager that sits at the world origin and records each in a list. Init
 * runs from both Awake and Start but takes effect once, setting the static instance that every
 * static member reads.
 */
using UnityEngine;
using System.Collections.Generic;

public class ParticleSimpleManager : MonoBehaviour
{
	
	
	public GameObject layer;
	
	private List<Transform> childTransformList = new List<Transform>();
	private static ParticleSimpleManager instance = null;
	
	
	private bool isInited = false;
	
	public static ParticleSimpleManager Instance
	{
		get{ return instance; }
	}
	
	public static Transform Transform
	{
		get{ return instance.transform; }
	}
	
	
	public static void MoveObjectToMe(Transform t)
	{
		bool active = t.gameObject.activeSelf;
		// The object is hidden while it is moved, then given back its earlier active state.
		t.gameObject.SetActive(false);
		
		t.parent = ParticleSimpleManager.Transform;
		t.position = Vector3.zero;
		instance.childTransformList.Add(t);
		
		t.gameObject.SetActive(active);
	}
	
	/// <summary>
	/// Only the list entry is dropped, and the object keeps its parent; untracked objects return
	/// false.
	/// </summary>
	public static bool RemoveObjectFromList(Transform t)
	{
		if(instance.childTransformList.Contains(t))
		{
			instance.childTransformList.Remove(t);
			return true;
		}
		
		return false;
	}
	
	
	public static GameObject Layer
	{
		get{ return instance.layer; }
	}
	
	
	
	void Awake()
	{
		Init();
	}

	// Use this for initialization
	void Start()
	{
		Init();
	}
	
	// Update is called once per frame
	void Update()
	{
	}
	
	public void Init()
	{
		if(isInited == false)
		{
			transform.position = Vector3.zero;
			
			instance = this;
			isInited = true;
		}
	}
	
}
