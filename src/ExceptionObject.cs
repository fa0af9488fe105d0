/*
 * Holds one reported error: its message, its type, the marker object shown in the scene and a
 * fresh Guid made for each instance.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ExceptionObject
{
	public Guid id;
	public string description;
	public GameObject exceptionPrefab;
	public ExceptionType type;

	public ExceptionObject(string description, GameObject exceptionPrefab, ExceptionType type)
	{
		this.description = description;
		this.exceptionPrefab = exceptionPrefab;
		this.type = type;

		id = Guid.NewGuid();
	}

	public enum ExceptionType { NullReferenceException, CompilerError, RuntimeError}
}
