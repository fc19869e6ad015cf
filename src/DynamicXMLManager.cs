/*
 * Downloads the XML at URL as soon as the object wakes, using a coroutine that waits for the
 * request, then Unicode-normalizes the text and parses it into an XmlDocument; request errors and
 * parse exceptions are only logged.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System;
using System.IO;
using System.Xml;

public class DynamicXMLManager : MonoBehaviour {

	public string URL;
	private bool isFileChange;

	private void Awake() 
	{
		StartCoroutine(loading_file());
	}


	IEnumerator loading_file()
	{
		WWW www = new WWW(URL);
		yield return www;
		try
		{
			if(!string.IsNullOrEmpty(www.error))
			{
				Debug.Log("[www.error]"+www.error);

			}
			else
			{
				try{
					XmlDocument xTTree = new XmlDocument();
					StringBuilder stringBuilder = new StringBuilder(www.text.Normalize());
					XmlReader reader = XmlReader.Create(new StringReader(stringBuilder.ToString()));
					xTTree.Load(reader);
				}catch( Exception e) 
				{
					Debug.Log("read" + e);
				}
			}
		}
		catch (Exception e)
		{
			Debug.Log (e);
		}
	}

}
