/*
 * Keeps a static registry of princess and decoy goals that the Navigation pathfinder aims at, and
 * passes grab, drop, teleport and door events on to the matching Princess or DecoyPrincess
 * component. Each goal adds itself to the shared goals list in Start. Deaths, destruction,
 * coordinate changes and push-back changes only set the static collapse and refresh flags. The
 * static Refresh, run from every goal's FixedUpdate, first prunes the list and then rebuilds
 * Navigation's goal set in list order. That order lets GetGoal turn Navigation's answer back into
 * a Goal by its list position.
 */
using System.Collections.Generic;
using UnityEngine;

public class Goal : MonoBehaviour {
    public enum Type {
        princess,
        decoy,
    }

    public Type type;
    public bool grabbed, dead, pushBack;
    public int index = -1;
    /// <summary>
    /// Starts at (-1, -1), so the first SetCoords with real coordinates always differs and triggers
    /// a navigation refresh.
    /// </summary>
    private Coords coords = new Coords(-1, -1);

    public static List<Goal> goals = new List<Goal>();
    /// <summary>
    /// Shared by every goal: instance methods only set these, and only the static Refresh clears
    /// them.
    /// </summary>
    private static bool collapse = false, refresh = false;

    private void Start() {
        index = goals.Count;
        goals.Add(this);
    }

    private void OnDestroy() {
        // Only marks the list for pruning; Navigation's goal set is rebuilt only when refresh is
        // also set.
        collapse = true;
    }

    public void Destroyed() {
        dead = true;
        collapse = true;
        refresh = true;
    }

    public void PushBack(bool pushBack) {
        this.pushBack = pushBack;
        refresh = true;
    }

    public void SetCoords(Coords coordsNew, bool forceRefresh = false) {
        if (coordsNew != coords || forceRefresh) {
            refresh = true;
        }
        coords = coordsNew;
    }

    private void FixedUpdate() {
        // Every goal calls this each physics step, but the first call clears both flags, so the
        // remaining calls in that step do nothing.
        Refresh();
    }

    public static void Refresh() {
        // Collapse?
        if (collapse) {
            List<Goal> goalsNew = new List<Goal>(goals.Count);
            for (int i = 0; i < goals.Count; i++) {
                // Unity's bool test drops goals whose objects were destroyed; the dead check drops
                // goals marked by Destroyed that still exist.
                if (goals[i] && !goals[i].dead) {
                    goalsNew.Add(goals[i]);
                }
            }
            goals = goalsNew;
            collapse = false;
        }

        // Refresh algorithm?
        if (refresh) {
            Navigation.f.ClearGoals();
            // Goals are added in list order, so Navigation's goal i matches goals[i], which
            // GetGoal relies on.
            foreach (Goal goal in goals)
                Navigation.f.AddGoal(Castle.GetIndex(goal.coords));
            Navigation.f.Refresh();
            refresh = false;
        }
    }

    public static Goal GetGoal(Coords coords) {
        Goal goal = null;
        try {
            // Any exception, such as an index out of range, falls back to the first goal in the
            // list.
            goal = goals[Navigation.f.GetGoal(Castle.GetIndex(coords))];
        } catch (System.Exception) {
            // RIP
            goal = goals[0];
        }
        return goal;
    }

    public void Teleport() {
        grabbed = false;
        // Always uses the Princess component, whatever the goal's type.
        GetComponent<Princess>().Teleport();
    }

    public void Drop() {
        grabbed = false;
        switch (type) {
        case Type.princess:
            GetComponent<Princess>().Drop();
            break;
        case Type.decoy:
            GetComponent<DecoyPrincess>().Drop();
            break;
        }
    }

    public void Grab(Character grabberChar) {
        grabbed = true;
        switch (type) {
        case Type.princess:
            GetComponent<Princess>().Grab(grabberChar);
            break;
        case Type.decoy:
            GetComponent<DecoyPrincess>().Grab(grabberChar);
            break;
        }
    }

    public void EnterDoor() {
        // Only decoys react: entering a door pauses the DecoyPrincess and ExitDoor resumes it.
        // Princess goals ignore doors.
        switch (type) {
        case Type.decoy: {
            DecoyPrincess script = GetComponent<DecoyPrincess>();
            script.pause = true;
            break;
        }
        }
    }

    public void ExitDoor() {
        switch (type) {
        case Type.decoy: {
            DecoyPrincess script = GetComponent<DecoyPrincess>();
            script.pause = false;
            break;
        }
        }
    }

}
