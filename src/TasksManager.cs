using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs queued actions on later frames. Each task waits for its own counter (and a timed task
/// then for some scaled seconds); ready tasks run in the order they were made, and a task that
/// waits holds back no other.
/// </summary>
public class TasksManager : MonoBehaviour
{
    static TasksManager instance;
    readonly List<Task> tasks = new List<Task>();

    static Task Add(Task task)
    {
        if (instance == null)
        {
            instance = new GameObject("TasksManager").AddComponent<TasksManager>();
        }
        instance.tasks.Add(task);
        return task;
    }

    public static Task CreateTask(bool isUI, CounterByReferance waitFor = null)
    {
        return Add(new Task(waitFor, 0));
    }

    public static Task CreateTimedTask(bool isUI, float seconds, CounterByReferance waitFor = null)
    {
        return Add(new Task(waitFor, seconds));
    }

    /// <summary>
    /// Tasks made while this runs wait for the next frame.
    /// </summary>
    void Update()
    {
        List<Task> current = new List<Task>(tasks);
        foreach (Task task in current)
        {
            if (task.IsReady())
            {
                tasks.Remove(task);
                task.Run();
            }
        }
    }
}

/// <summary>
/// Actions to run once a counter is finished and, for a timed task, some seconds after that.
/// </summary>
public class Task
{
    readonly CounterByReferance waitFor;
    readonly float seconds;
    readonly List<Action> actions = new List<Action>();
    float readyAt = -1;

    public Task(CounterByReferance waitFor, float seconds)
    {
        this.waitFor = waitFor;
        this.seconds = seconds;
    }

    public Task AddAction(Action action)
    {
        actions.Add(action);
        return this;
    }

    public bool IsReady()
    {
        if (waitFor != null && !waitFor.IsFinish())
        {
            return false;
        }
        if (readyAt < 0)
        {
            readyAt = Time.time + seconds;
        }
        return Time.time >= readyAt;
    }

    public void Run()
    {
        foreach (Action action in actions)
        {
            action();
        }
    }
}
