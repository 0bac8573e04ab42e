// Stand-in for Android native dialogs: a dialog is logged and stays open until the player answers it.
using System;
using UnityEngine;

public enum AndroidDialogResult
{
	YES,
	NO,
}

public class AndroidDialog
{
	public static AndroidDialog current;

	public readonly string title;
	public readonly string message;
	public readonly string yes;
	public readonly string no;

	public event Action<AndroidDialogResult> OnComplete;

	private AndroidDialog(string title, string message, string yes, string no)
	{
		this.title = title;
		this.message = message;
		this.yes = yes;
		this.no = no;
	}

	/// <summary>
	/// The plugin shows a native Android alert; this stub only logs the dialog and keeps it as
	/// current until Answer.
	/// </summary>
	public static AndroidDialog Create(string title, string message, string yes, string no)
	{
		Debug.Log("Android dialog: " + title + " - " + message + " [" + yes + " / " + no + "]");
		current = new AndroidDialog(title, message, yes, no);
		return current;
	}

	public void Answer(bool isYes)
	{
		if(current == this) current = null;
		Debug.Log("Android dialog answered: " + (isYes ? yes : no));
		if(OnComplete != null) OnComplete(isYes ? AndroidDialogResult.YES : AndroidDialogResult.NO);
	}
}

public class AndroidMessage
{
	public static void Create(string title, string message, string ok)
	{
		Debug.Log("Android message: " + title + " - " + message + " [" + ok + "]");
	}
}
