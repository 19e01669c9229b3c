/*
 * Holds tile coordinates, a spirit value, and a game object together with its transform.
 */
using UnityEngine;

public class MdlFenshen
{
    public int tx;
    public int ty;
    public int spirit;

	public GameObject en;
	public Transform trEn;
}
