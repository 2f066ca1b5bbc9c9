/*
 * Declares the character states, each tied to a fixed integer value, and the two sides that can
 * own a bubble.
 */
using Managers;
using UnityEngine;


public enum CHARACTER_STATE
{
    IDLE = -357476191,
    ACTIVE = -1142539388,
    FIDGETING = -230714528,
    VOICE_BUBBLE = 1986594055,
    SCANDAL = -111256446,
    STEPPING = 1016315305
}

namespace Objects
{
    public enum BubbleOwner { POLICE,PROTESTORS }
}
