/*
 * Serializable dialog definition: name, background id, skip permission and ordered speeches.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

[Serializable] public class DialogsData
{
	public string Name;
	public int BackId;
	public bool CanSkip;

	public List<Speech> Speeches = new List<Speech>();
}
