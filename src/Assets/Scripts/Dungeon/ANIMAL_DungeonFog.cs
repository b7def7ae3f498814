/*
 * Animates one fog particle once, at Start: a random lifetime drives both a sideways drift and an
 * alpha pulse, each added as a tween component on the particle's own object.
 */
using UnityEngine;
using System.Collections.Generic;

public class ANIMAL_DungeonFog : MonoBehaviour {

	// -----------------------------------------------------
	// Alpha Color iniziale della particella nebbiosa
	// -----------------------------------------------------
	[Range(0.0f,1.0f)]
	public float alpha_start;

	// -----------------------------------------------------
	// Tempo rimasto in vita della particella
	// -----------------------------------------------------
	public float _life;

	/// <summary>
	/// Drift distance bounds: the lower one is kept at or below zero and the upper at or above it,
	/// so the range spans both directions.
	/// </summary>
	[Range(-20.0f , 0.0f)]
	public float min_move = -10.0f;

	[Range(0.0f , 20.0f)]
	public float max_move = 10.0f;

	[Range(0.0f , 20.0f)]
	public float min_life = 0.5f;

	[Range(0.0f , 20.0f)]
	public float max_life = 1.0f;

	[Range(0.0f,1.0f)]
	public float alpha_end = 1.0f;

	void Start () {

		_life = RandomFromDistribution.RandomRangeNormalDistribution( min_life , max_life ,RandomFromDistribution.ConfidenceLevel_e._60 );

		// Prepara nodi
		Util_iTweenMoveX pAnimationOut = gameObject.AddComponent<Util_iTweenMoveX>();
		Util_iTweenMoveX.Node nodeMoveOut = new Util_iTweenMoveX.Node();
		nodeMoveOut._start = 0.0f;
		// The drift target is drawn separately from the lifetime, so distance and duration vary
		// independently, and the drift lasts the whole lifetime.
		nodeMoveOut._end = RandomFromDistribution.RandomRangeNormalDistribution( min_move , max_move , RandomFromDistribution.ConfidenceLevel_e._60 );
		nodeMoveOut._timeTo = _life;
		List<Util_iTweenMoveX.Node> nodesOut = new List<Util_iTweenMoveX.Node>();
		nodesOut.Add(nodeMoveOut);
		pAnimationOut.Play(nodesOut);

		// Prepara nodi
		Util_iTweenAlpha pAnimationOut2 = gameObject.AddComponent<Util_iTweenAlpha>();
		Util_iTweenAlpha.Node pNodeForward = new Util_iTweenAlpha.Node();
		pNodeForward._start = alpha_start;
		pNodeForward._end = alpha_end;
		// Each alpha leg takes half the life, so the pulse ends with the drift; with a life of
		// 0.8, each leg lasts 0.4 seconds, fading from alpha_start to alpha_end and back.
		pNodeForward._timeTo = _life/2.0f;

		Util_iTweenAlpha.Node pNodeBackward = new Util_iTweenAlpha.Node();
		pNodeBackward._start = alpha_end;
		pNodeBackward._end = alpha_start;
		pNodeBackward._timeTo = _life/2.0f;
		
		List<Util_iTweenAlpha.Node> nodesOut2 = new List<Util_iTweenAlpha.Node>();
		nodesOut2.Add(pNodeForward);
		nodesOut2.Add(pNodeBackward);
		pAnimationOut2._autoDestroy = true;
		pAnimationOut2.Play(nodesOut2);
	}

	void Update () {
	
	}
}
