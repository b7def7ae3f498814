/*
 * Pairs a private AVATAR protocol record with a private card string.
 */
using UnityEngine;
using static ANIMAL_ServerProtocol;

public class AvatarEntity{
    private AVATAR _data;
    private string _cards;
}
