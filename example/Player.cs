// The player's hand, as Unity would pass it on: taps on buttons, typing, holding the screen, swipes, keys,
// the app's focus; and what the screen shows.
using System;
using System.Collections.Generic;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Pusteblume.Example
{
	public static class Player
	{
		/// <summary>The first scene, started as Unity starts it; the splash's animation event calls ScreenFade.</summary>
		public static void StartGame()
		{
			Scenes.Register();
			SceneManager.LoadScene("Splash");
			Host.Frame();
			UnityEngine.Object.FindObjectOfType<SplashController>().ScreenFade();
		}

		/// <summary>Taps the active button of that name; says why when it can't.</summary>
		public static string Click(string name)
		{
			foreach (Button button in UnityEngine.Object.FindObjectsOfType<Button>())
			{
				if (button.name == name)
				{
					if (!button.interactable)
					{
						return name + " is not interactable";
					}
					button.onClick.Invoke();
					return null;
				}
			}
			return "no button " + name;
		}

		public static string Type(string name, string text)
		{
			foreach (InputField field in UnityEngine.Object.FindObjectsOfType<InputField>())
			{
				if (field.name == name)
				{
					field.text = text;
					return null;
				}
			}
			return "no input field " + name;
		}

		public static void Hold(bool held) => Input.SetMouseButton(held);

		/// <summary>A quick touch across the screen, over three frames.</summary>
		public static void Swipe(bool right)
		{
			float from = right ? 200 : 800, to = right ? 800 : 200;
			Input.SetTouches(new Touch { position = new Vector2(from, 300), phase = TouchPhase.Began });
			Host.Frame();
			Input.SetTouches(new Touch { position = new Vector2((from + to) / 2, 300), phase = TouchPhase.Moved });
			Host.Frame();
			Input.SetTouches(new Touch { position = new Vector2(to, 300), phase = TouchPhase.Ended });
			Host.Frame();
			Input.SetTouches();
		}

		public static void Key(KeyCode key)
		{
			Input.PressKey(key);
			Host.Frame();
		}

		public static void Focus(bool focus) => Host.SendToAll("OnApplicationFocus", focus);

		/// <summary>Each active text (NAME: TEXT), button ([NAME], [NAME off] when not interactable) and image not on a button
		/// ((NAME), (NAME 40%) when filled below 1), in scene order.</summary>
		public static List<string> Show()
		{
			var lines = new List<string>();
			var inFields = new HashSet<Component>();
			foreach (InputField field in UnityEngine.Object.FindObjectsOfType<InputField>())
			{
				inFields.Add(field.textComponent);
				inFields.Add(field.placeholder);
			}
			foreach (Component c in UnityEngine.Object.FindObjectsOfType<Component>())
			{
				if (c is Text text && !inFields.Contains(text))
				{
					lines.Add(c.name + ": " + OneLine(text.text));
				}
				else if (c is InputField field)
				{
					lines.Add(c.name + ": " + OneLine(field.text));
				}
				else if (c is TextMesh mesh)
				{
					lines.Add(c.name + ": " + OneLine(mesh.text));
				}
				else if (c is Button button)
				{
					lines.Add("[" + c.name + (button.interactable ? "]" : " off]"));
				}
				else if (c is Image image && image.enabled && c.GetComponent<Button>() == null)
				{
					lines.Add("(" + c.name + (image.fillAmount < 1 ? " " + Math.Round(image.fillAmount * 100) + "%)" : ")"));
				}
			}
			return lines;
		}

		static string OneLine(string text) => text.Replace("\r\n", " | ").Replace("\n", " | ");
	}
}
