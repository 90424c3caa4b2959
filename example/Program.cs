/*
 * Drives the game from standard input. SetUp sizes the screen, registers a builder for each of the
 * two scenes, loads "Menu" and runs one frame. Main then hands each trimmed line to Run until
 * input ends or PlayerLoop.running turns false. Run treats the first word as the command and turns
 * it into frames, clicks, key presses, trigger entries on the car or a placement of it. The car is
 * looked up afresh on each use, and the entered set lasts across commands.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// The host that plays the engine's part: it builds the scenes "Menu" and "Level" as the scene
/// files would, runs frames, and turns typed commands into input and the physics engine's events.
/// </summary>
public static class Host
{
    /// <summary>Each trigger is entered once, as the physics engine would report it.</summary>
    static readonly HashSet<Collider> entered = new HashSet<Collider>();

    public static void SetUp(string prefsFile)
    {
        Screen.width = 1280;
        Screen.height = 720;
        PlayerLoop.prefsFile = prefsFile;
        PlayerLoop.Scene("Menu", () => new GameObject("Menu").AddComponent<Menu>());
        PlayerLoop.Scene("Level", BuildLevel);
        Application.LoadLevel("Menu");
        PlayerLoop.Frame();
    }

    static void BuildLevel()
    {
        GameObject camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.transform.position = new Vector3(0, 5, -10);

        GameObject car = new GameObject("car");
        car.transform.position = new Vector3(0, 7, 0);
        car.AddComponent<Rigidbody>();
        car.AddComponent<MeshCollider>();
        car.AddComponent<MeshFilter>();
        car.AddComponent<Renderer>();
        car.AddComponent<AudioSource>();
        foreach (string part in new[] { "body", "front wheel", "back wheel" })
        {
            GameObject child = new GameObject(part);
            child.transform.parent = car.transform;
            // The parent is set first, which keeps the child at the car's world position, and
            // localPosition then moves it: with the car at (0, 7, 0), the front wheel ends at (1,
            // 7, 0), the back wheel at (-1, 7, 0) and the body at (0, 7, 0).
            child.transform.localPosition = new Vector3(part == "front wheel" ? 1 : part == "back wheel" ? -1 : 0, 0, 0);
            child.AddComponent<MeshFilter>().mesh.vertices = new[] { new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(0, 1, 0) };
            child.GetComponent<MeshFilter>().mesh.triangles = new[] { 0, 1, 2 };
        }
        car.AddComponent<Drive>();
    }

    static GameObject Car()
    {
        // The bool test skips destroyed objects. With no live car this gives null, so touch or
        // place throw, and Main prints that as an error.
        return PlayerLoop.objects.FirstOrDefault(o => o && o.GetComponent<Drive>() != null);
    }

    /// <summary>Runs one typed command; see README.</summary>
    public static void Run(string line)
    {
        string[] words = line.Split(' ');
        switch (words[0])
        {
            case "frames":
                for (int i = 0; i < int.Parse(words[1]); i++)
                    PlayerLoop.Frame();
                break;
            case "click":
                PlayerLoop.Frame(click: new Vector2(float.Parse(words[1]), float.Parse(words[2])));
                break;
            case "key":
                PlayerLoop.Frame(pressed: Enum.Parse<KeyCode>(words[1]));
                break;
            case "hold":
                KeyCode key = Enum.Parse<KeyCode>(words[1]);
                PlayerLoop.Frame(pressed: key);
                // The first frame reports the key as pressed and the rest as held, so "hold Space
                // 3" runs three frames. A count of 0 or 1 still runs the pressed frame.
                for (int i = 1; i < int.Parse(words[2]); i++)
                    PlayerLoop.Frame(held: key);
                break;
            case "touch":
                GameObject car = Car();
                // Only colliders on live objects with the tag that have not been entered yet
                // count, nearest to the car first. With coins at x 30 and 40 and the car at x 0,
                // two touches enter the coin at 30 and then the one at 40.
                Collider other = PlayerLoop.objects
                    .Where(o => o && o.tag == words[1] && o.GetComponent<Collider>() != null && !entered.Contains(o.GetComponent<Collider>()))
                    .OrderBy(o => (o.transform.position - car.transform.position).magnitude)
                    .Select(o => o.GetComponent<Collider>()).FirstOrDefault();
                if (other == null)
                    Console.WriteLine("Nothing tagged " + words[1]);
                else
                {
                    entered.Add(other);
                    car.SendMessage("OnTriggerEnter", other);
                }
                PlayerLoop.Frame();
                break;
            case "place":
                Transform t = Car().transform;
                t.position = new Vector3(float.Parse(words[1]), float.Parse(words[2]), 0);
                t.localEulerAngles = new Vector3(0, 0, float.Parse(words[3]));
                // Zeroing the velocity keeps the car from drifting off the given spot on the frame
                // that follows.
                t.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 0);
                PlayerLoop.Frame();
                break;
            case "screen":
                foreach (string drawn in PlayerLoop.screen)
                    Console.WriteLine(drawn);
                break;
            default:
                Console.WriteLine("Unknown command: " + line);
                break;
        }
    }

    static void Main()
    {
        SetUp(Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt"));
        string line;
        while (PlayerLoop.running && (line = Console.ReadLine()) != null)
        {
            try
            {
                Run(line.Trim());
            }
            catch (Exception e)
            {
                // Bad numbers, unknown key names and missing words all end up here, so one bad
                // line leaves the session running.
                Console.WriteLine("Error: " + e.Message);
            }
        }
        // Quit is called only when input ran out while the game was still running.
        if (PlayerLoop.running)
            Application.Quit();
    }
}
