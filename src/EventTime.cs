/*
 * Decides when a weekly event is open, based on the local day of the week. The constructor sets,
 * per game mode, start and end weekdays (0 is Sunday, as in DayOfWeek) or a force-on or force-off
 * flag. The methods count days forward or back around the 7-day cycle to answer whether the event
 * is open, how long until it starts or ends, and which id the current run has.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class EventTime
{
    Common.EGAME_MODE mode;
    int eventDayStart;
    int eventDayEnd;
    bool forceOn = false;
    bool forceOff = false;
    
    /// <summary>
    /// Modes not listed leave both flags false and both days at 0, so those events open on Sundays
    /// only.
    /// </summary>
    public EventTime(Common.EGAME_MODE mode)
    {
        this.mode = mode;

        if(mode == Common.EGAME_MODE.COMPLETE_LEVELS_CHEST_EVENT)
        {
            forceOn = true;
        }

        if (mode == Common.EGAME_MODE.COLLET_STARS_CHEST_EVENT)
        {
            forceOn = true;
        }

        if (mode == Common.EGAME_MODE.TREE_EVENT)
        {
            forceOff = true;
            if (ProjectSelector.instance.CurrentGameType == ProjectSelector.GameType.BubbleShooter)
            {
                forceOff = true;
            }
            eventDayStart = 6;
            eventDayEnd = 6;
        }

        if(mode == Common.EGAME_MODE.HILL_EVENT)
        {
            forceOff = true;
            if (ProjectSelector.instance.CurrentGameType == ProjectSelector.GameType.BubbleShooter)
            {
                forceOff = true;
            }
            eventDayStart = 0;
            eventDayEnd = 0;
        }


        if (mode == Common.EGAME_MODE.COMPLETE_LEVELS_EVENT)
        {
            forceOff = true;
            eventDayStart = 1;
            eventDayEnd = 1;
        }


       if (mode == Common.EGAME_MODE.COLLECT_STARS_EVENT)
        {
            forceOff = true;
            eventDayStart = 2;
            eventDayEnd = 2;
        }

        if (mode == Common.EGAME_MODE.COLLECT_ITEM_EVENT)
        {
            forceOff = true;
            eventDayStart = 3;
            eventDayEnd = 3;
        }

        if (mode == Common.EGAME_MODE.START_WITH_BOOSTER)
        {
            forceOn = true;
        }
    }


    public bool GetIsEventOpen()
    {
        
        // forceOff is checked first, so it wins if both flags are set.
        if (forceOff)
        {
            return false;
        }

        if (forceOn)
        {
            return true;
        }

        int eventInd = (int)DateTime.Now.DayOfWeek;

        int toEndCount = 0;
        // Counts days forward to the end day. Example: on Tuesday (2) with end Thursday (4),
        // toEndCount is 2.
        while (eventInd != this.eventDayEnd)
        {


            eventInd++;
            eventInd %= 7;
            toEndCount++;
        }

        eventInd = (int)DateTime.Now.DayOfWeek;

        int fromStart = 0;
        while (eventInd != this.eventDayStart)
        {

            eventInd--;
            eventInd = eventInd < 0 ? 6 : eventInd;
            fromStart++;
        }


        eventInd = this.eventDayStart;

        int eventLength = 0;
        while (eventInd != this.eventDayEnd)
        {
            eventInd++;
            eventInd %= 7;
            eventLength++;
        }

        // Today is inside the window when the days back to the start plus the days forward to the
        // end equal the window's length. Example: start 5 and end 1 give length 3. On Sunday, 2 +
        // 1 = 3, so the event is open; on Wednesday, 5 + 5 is not 3.
        bool currentlyOpen = fromStart + toEndCount == eventLength;

        return currentlyOpen;
    }

    public bool CanShowSecondsToStart()
    {
        if (forceOff)
        {
            return false;
        }
        int showDay = 60 * 60 * 24;
        // True only within the last 24 hours before the start.
        return GetSecondsToStart() <= showDay;
    }

    public int GetSecondsToEnd()
    {
        if (forceOff)
        {
            return 0;
        }
        int day = 0;
        int wd = (int)DateTime.Now.DayOfWeek;
        while (wd != eventDayEnd)
        {
            wd++;
            wd %= 7;
            day++;
        }

        DateTime now = DateTime.Now;
        // The end is 23:59:59 on the end weekday, with today counted as day 0.
        DateTime dt = new DateTime(now.Year, now.Month, now.Day, 23, 59, 59);
        dt = dt.AddDays(day);
        return (int)dt.Subtract(now).TotalSeconds;
    }

    public int GetSecondsToStart()
    {
        if (forceOff)
        {
            return 0;
        }
        int wd = (int)DateTime.Now.DayOfWeek;
        DateTime startDate = DateTime.Now;
        int day = 0;
        // When today is the start day, day stays 0 and the target is 00:00:01 today, so the result
        // is at or below zero for most of that day.
        while ((int)startDate.DayOfWeek != eventDayStart)
        {
            startDate = startDate.AddDays(1);
            day++;
        }

        DateTime now = DateTime.Now;
        DateTime dt = new DateTime(now.Year, now.Month, now.Day, 0, 0, 1);
        dt = dt.AddDays(day);
        return (int)dt.Subtract(now).TotalSeconds;
    }

    public int GetEventId()
    {
        DateTime dt = DateTime.Now;
        DateTime dayEnd = new DateTime(dt.Year, dt.Month, dt.Day, 23, 59, 59);

        if (forceOff)
        {
            return -10;

        }

        if (forceOn)
        {
            // Whole days from the Unix epoch to the end of today, so forced-on events get a new id
            // each day.
            return (int)(dayEnd.Subtract(new DateTime(1970, 1, 1)).TotalDays);
        }

        int day = 0;
        int wd = (int)DateTime.Now.DayOfWeek;
        while (wd != eventDayEnd)
        {
            wd++;
            wd %= 7;
            day++;
        }

        dayEnd = dayEnd.AddDays(day);
        // Uses the end day of the current run, so every day of one run shares the same id and the
        // next run gets a larger one.
        return (int)(dayEnd.Subtract(new DateTime(1970, 1, 1)).TotalDays);
    }
}
