using UnityEngine;
using System.Collections;

/// <summary>
/// Bottoni "condividi" e "continua" di fine partita (figlio 0 di _prefabsButtonsShareAndContinue).
/// Premuto un bottone si disabilitano; Enable li riattiva se la condivisione fallisce.
/// </summary>
public class ANIMAL_GameShareAndContinue : MonoBehaviour
{
	private void __enableButtons(bool enable)
	{
		foreach (tk2dUIItem item in GetComponentsInChildren<tk2dUIItem>())
		{
			item.enabled = enable;
		}
	}

	public void CallShare()
	{
		__enableButtons(false);
	}

	public void CallContinue()
	{
		__enableButtons(false);
	}

	public void Enable()
	{
		__enableButtons(true);
	}
}
