// Stand-in for the DD_DataDiagram diagram widget: it keeps each line with its points; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class DD_Lines
{
    public string name;
    public Color color;
    public List<Vector2> points = new();
}

public class DD_DataDiagram : MonoBehaviour
{
    public List<DD_Lines> lines = new();

    public DD_Lines AddLine(string name) => AddLine(name, Color.white);

    public DD_Lines AddLine(string name, Color color)
    {
        var line = new DD_Lines { name = name, color = color };
        lines.Add(line);
        return line;
    }

    public void InputPoint(DD_Lines line, Vector2 point) => line.points.Add(point);
}
