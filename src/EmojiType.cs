/*
 * Three emoji kinds with implicit values zero, one and two.
 */
using UnityEngine;
using GoogleMobileAds.Api;

public enum EmojiType
{
  Happy,
  Kiss,
  Like
}
