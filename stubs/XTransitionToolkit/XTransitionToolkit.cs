// Stand-in for X Transition Toolkit: transitions are timed tasks (unscaled time), one at a time; no effect is drawn.
using System.Collections.Generic;
using UnityEngine;

public class XTransParam
{
	public float TransTime;
	public bool PauseOnLastFrame;
}

public class XTransTask
{
	public XTransParam m_transParam = new XTransParam();
	public readonly string presetName;
	internal float elapsed;

	internal XTransTask(string presetName)
	{
		this.presetName = presetName;
	}

	public bool DoneActual { get; internal set; }
}

public class XTransitionToolkit : MonoBehaviour
{
	private static XTransitionToolkit instance;
	private readonly List<XTransTask> tasks = new List<XTransTask>();
	private float lastRealtime;

	void Awake()
	{
		instance = this;
		lastRealtime = Time.realtimeSinceStartup;
	}

	public static XTransitionToolkit GetInstance()
	{
		return instance;
	}

	public static XTransTask AddTransition(string presetName)
	{
		Debug.Log("XTransitionToolkit: " + presetName);
		XTransTask task = new XTransTask(presetName);
		if(instance == null) Debug.Log("XTransitionToolkit: no toolkit, " + presetName + " will not run");
		else instance.tasks.Add(task);
		return task;
	}

	public int TaskCount
	{
		get { return tasks.Count; }
	}

	public void KillCurrentTask()
	{
		if(tasks.Count > 0) tasks.RemoveAt(0);
	}

	// The current task runs on the real clock, so transitions go on while the game is paused.
	void Update()
	{
		float now = Time.realtimeSinceStartup;
		float dt = now - lastRealtime;
		lastRealtime = now;
		if(tasks.Count == 0) return;
		XTransTask task = tasks[0];
		if(!task.DoneActual)
		{
			task.elapsed += dt;
			if(task.elapsed >= task.m_transParam.TransTime) task.DoneActual = true;
		}
		if(task.DoneActual && !task.m_transParam.PauseOnLastFrame) tasks.RemoveAt(0);
	}
}
