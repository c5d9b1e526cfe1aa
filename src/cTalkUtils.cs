/*
 * Interprets the talk date state codes. The codes used are 1, 2, 4 and 5, and any other value
 * makes all three checks false. `cTalkInputArea` uses them to choose the date button colour and
 * the input layout.
 */
using UnityEngine;
using VIPNetworkAPI;

public static class cTalkUtils
{
    public const int TALK_DATE_STATE_NONE = 1;
    public const int TALK_DATE_STATE_NORMAL = 2;
    public const int TALK_DATE_STATE_APPROVED = 4;
    public const int TALK_DATE_STATE_ACTIVE = 5;

    /// <summary>
    /// Only state NONE (1) lets the player ask for a date.
    /// </summary>
    public static bool IsDateRequestable(int state)
    {
        switch (state)
        {
            case TALK_DATE_STATE_NONE: return true;
            default: return false;
        }
    }

    public static bool IsNormalTalk(int state)
    {
        switch (state)
        {
            case TALK_DATE_STATE_NONE:
            case TALK_DATE_STATE_NORMAL: return true;
            default: return false;
        }
    }

    /// <summary>
    /// APPROVED (4) and ACTIVE (5) switch the input bar to the reduced date layout.
    /// </summary>
    public static bool IsDateDisplay(int state)
    {
        switch (state)
        {
            case TALK_DATE_STATE_APPROVED:
            case TALK_DATE_STATE_ACTIVE: return true;
            default: return false;
        }
    }
}
