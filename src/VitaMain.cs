/*
 * Adds three buttons to the usable-object screen: one opens a web page in the browser, and two
 * play a trailer file full-screen through a coroutine. Start and quit keep the base behaviour, and
 * quit also writes a log line.
 */
using System;
using System.Collections;
using UnityEngine;

public class VitaMain : UsableObjectMain
{
	private IEnumerator MovieRoutine(string movieFilename)
	{
		Handheld.PlayFullScreenMovie(movieFilename, Color.black, FullScreenMovieControlMode.CancelOnInput);
		// After the movie call returns, retries UsableQuit every 0.1 seconds until the base quit
		// succeeds.
		while (!this.UsableQuit())
		{
			yield return new WaitForSeconds(0.1f);
		}
	}

	protected override bool UsableStart()
	{
		return base.UsableStart();
	}

	protected override bool UsableQuit()
	{
		if (!base.UsableQuit())
		{
			return false;
		}
		Debug.Log("Vita Main Quit");
		return true;
	}

	public override void OnClick()
	{
		// The base class handles Use and Quit first. The three name checks are independent, but a
		// button has only one name, so at most one of these handlers runs.
		base.OnClick();
		GameObject hitObject = UICamera.lastHit.transform.gameObject;
		if (hitObject.name.Equals("WebButton"))
		{
			this.OnWebButtonClick();
		}
		if (hitObject.name.Equals("Trailer1Button"))
		{
			this.OnTrailer1ButtonClick();
		}
		if (hitObject.name.Equals("Trailer2Button"))
		{
			this.OnTrailer2ButtonClick();
		}
	}

	private void OnWebButtonClick()
	{
		Debug.Log("DoWebStuff");
		Application.OpenURL("http://blog.eu.playstation.com/2013/08/15/introducing-playstation-vita-pets-coming-in-2014/");
	}

	private void OnTrailer1ButtonClick()
	{
		Debug.Log("Vita Main Start: Playing Movie 1");
		// The coroutine is started by name so that the file name can be passed as its single
		// argument.
		StartCoroutine("MovieRoutine", "PSPetsTrailer02.mp4");
	}

	private void OnTrailer2ButtonClick()
	{
		Debug.Log("Vita Main Start: Playing Movie 2");
		StartCoroutine("MovieRoutine", "PSPetsTrailer03(Xvid).mp4");
	}
}
