/*
 * Plain data for scenes and their forms: SceneData starts with no menu, no forms and no preload
 * scene, and GetFormsArray copies each form's Id, in list order, into a new array.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine.UI;

public class FormData {
	public UIConsts.FORM_ID Id;
	public string Name;
	public int Type;
	public bool Dynamic;
	
	/// <summary>
	/// Id is not set here, so it keeps the enum's default until a caller assigns it.
	/// </summary>
	public FormData(string name, int type, bool dynamic = false) {
	    Name = name;
	    Type = type;
	    Dynamic = dynamic;
	}	
}

public class SceneData {
	public string Name;
	public List<FormData> Forms;
	public string Menu;
	public UIConsts.SCENE_ID PreloadSceneName;

	public SceneData(string name) {
		Menu = string.Empty;
		Name = name;
		Forms = new List<FormData>();
		PreloadSceneName = UIConsts.SCENE_ID.NONE;
	}

    public UIConsts.FORM_ID[] GetFormsArray()
    {
        List<UIConsts.FORM_ID> formsIds = new List<UIConsts.FORM_ID>();

        foreach (FormData form in Forms)
        {
            formsIds.Add(form.Id);
        }

        return formsIds.ToArray();
    }
}
