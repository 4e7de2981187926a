/*
 * Builds a pool of obstacle layouts from the ObstacleLayouts resources, six instances per
 * template, all under one new parent object, and hands out idle instances by name through Pick.
 * ResetGame and Explode are forwarded only to layouts that are currently running. While loading,
 * it tracks the largest entry count among half-width layouts and among full-width layouts. It
 * reports an error when those counts require more obstacle instances than ObstaclesData provides.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObstacleLayoutData : MonoBehaviour 
{
    /// <summary>
    /// Number of copies made of each template, so up to six layouts of the same name can run at
    /// once.
    /// </summary>
    private const int NUM_LAYOUT_INSTANCES = 6;

    private List<ObstacleLayout> m_layouts;

    public void Initialise(ObstaclesData obstaclesData)
    {
        m_layouts = Load(obstaclesData, new GameObject("Obstacle Layouts"));
    }

    public void ResetGame()
    {
        foreach (ObstacleLayout layout in m_layouts)
        {
            if (layout.Running)
            {
                layout.ResetGame();
            }
        }
    }

    public void Explode(Transform centre, float propogationSpeed, float power)
    {
        foreach (ObstacleLayout layout in m_layouts)
        {
            if (layout.Running)
            {   
                layout.Explode(centre, propogationSpeed, power);
            }
        }
    }

    /// <summary>
    /// Returns the first non-running layout whose game object's PreClonedName equals name. It
    /// returns null when every copy of that name is running or no layout has that name.
    /// </summary>
    public ObstacleLayout Pick(string name)
    {
        return m_layouts.Find(layout => { return layout.gameObject.PreClonedName() == name && layout.Running == false; });
    }

    private List<ObstacleLayout> Load(ObstaclesData obstaclesData, GameObject parent) 
    {
        Object[] obstacleLayouts = Resources.LoadAll("ObstacleLayouts");
        List<ObstacleLayout> layouts = new List<ObstacleLayout>();
         int highestSingleObstacleCount = 0;
         int highestSplitObstacleCount = 0;

        for (int i = 0; i < obstacleLayouts.Length; i++) 
        {
            for (int j = 0; j < NUM_LAYOUT_INSTANCES; j++)
            {
                ObstacleLayout layout = CreateLayout(obstacleLayouts[i], obstaclesData, parent, ref highestSingleObstacleCount, ref highestSplitObstacleCount);
                if (layout != null)
                {
                    layouts.Add(layout);
                }
            }
        }


        // Takes the larger of three times the highest full-width entry count and eight times the
        // highest half-width count; for example, 4 full-width and 2 half-width entries give
        // max(12, 16) = 16.
        int requiredInstances = (highestSingleObstacleCount * 3 > highestSplitObstacleCount * 8) ? (highestSingleObstacleCount * 3) : (highestSplitObstacleCount * 8);
        // This only logs, and the loaded layouts are still returned.
        if (requiredInstances > ObstaclesData.NUM_OBSTACLE_INSTANCES) 
        {
            DEBUG.ERROR("Too few obstacle instances.  current max is " + ObstaclesData.NUM_OBSTACLE_INSTANCES + " but " + requiredInstances + " required");
            DEBUG.LOG("highest single: " + highestSingleObstacleCount + " highest split: " + highestSplitObstacleCount);
        }

        return layouts;
    }

    private ObstacleLayout CreateLayout(Object template, ObstaclesData obstaclesData, GameObject parent, ref int highestSingleObstacleCount, ref int highestSplitObstacleCount)
    {
        // A null result is left out of the layout list by the caller.
        GameObject obj = Instantiate(template) as GameObject;
        if (obj != null) 
        {
            ObstacleLayout layout = obj.GetComponent<ObstacleLayout>();
            if (layout != null)
            {
                // Each layout is reparented and initialised before it is counted, so every pooled
                // layout's entries already hold the obstacle data.
                layout.gameObject.transform.parent = parent.transform;
                layout.Initialise(obstaclesData);

                // A half-width layout can only raise the split count, and a full-width one can
                // only raise the single count.
                if (layout.HalfWidth && layout.Entries.Count > highestSplitObstacleCount)
                {
                    highestSplitObstacleCount = layout.Entries.Count;
                }
                else if (!layout.HalfWidth && layout.Entries.Count > highestSingleObstacleCount)
                {
                    highestSingleObstacleCount = layout.Entries.Count;
                }

                return layout;
            }
            else 
            {
                DEBUG.ERROR("no obstacle layout script on prefab");
            }
        }

        return null;
    }

}
