/*
 * Reads a BMS file in two passes over its # lines: header lines fill header and the BPM table, and
 * object lines are held as measure, channel and data until every bar's start is known. The second
 * pass turns each two-character id into a beat inside its bar and sorts it into a tempo change, a
 * single note or one end of a long note. Long-note ends are then paired per channel, and notes and
 * tempo changes are sorted by beat.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

/// <summary>
/// A BMS file read for the editor's import. Positions are in beats (4 a plain bar). Note kinds: 1P keys
/// 1-7 are 1-7 and its scratch 0, 2P keys 1-7 are 13-19 and its scratch 25; channels 5x/6x hold long
/// notes as start/end pairs. firstbpmchangetime and firstmeasurebarlength are seconds at the header BPM.
/// </summary>
public class BmsChart
{
    const int MEASURES = 1000;

    public Dictionary<string, string> header = new Dictionary<string, string>();
    public List<NoteState> bmsNoteDatas = new List<NoteState>();
    public float[] measureBarLength = Enumerable.Repeat(4f, MEASURES).ToArray();
    public List<float> measureLine = new List<float>();
    public List<BpmChange> bpms = new List<BpmChange>();
    public float firstbpmchangetime;
    public float firstmeasurebarlength;

    static readonly Dictionary<int, int> LANES = new Dictionary<int, int>
    {
        { 0x16, 0 }, { 0x11, 1 }, { 0x12, 2 }, { 0x13, 3 }, { 0x14, 4 }, { 0x15, 5 }, { 0x18, 6 }, { 0x19, 7 },
        { 0x21, 13 }, { 0x22, 14 }, { 0x23, 15 }, { 0x24, 16 }, { 0x25, 17 }, { 0x28, 18 }, { 0x29, 19 }, { 0x26, 25 },
    };

    public BmsChart(string path)
    {
        Dictionary<string, float> bpmTable = new Dictionary<string, float>();
        List<(int measure, int channel, string data)> objects = new List<(int, int, string)>();

        foreach (string raw in File.ReadAllLines(path))
        {
            string line = raw.Trim();
            if (!line.StartsWith("#"))
            {
                continue;
            }
            int colon = line.IndexOf(':');
            int measure;
            int channel;
            // An object line such as #00211:0011 has its colon at index 6: measure 002 in decimal,
            // channel 11 in hex, and the data after the colon.
            if (colon == 6 && int.TryParse(line.Substring(1, 3), out measure)
                && int.TryParse(line.Substring(4, 2), NumberStyles.HexNumber, null, out channel))
            {
                objects.Add((measure, channel, line.Substring(7).Trim()));
                continue;
            }
            // Any other line with a space is a header entry, keyed upper-case by the text between
            // # and the first space; lines of neither form are skipped.
            int space = line.IndexOf(' ');
            if (space < 0)
            {
                continue;
            }
            string key = line.Substring(1, space - 1).ToUpper();
            string value = line.Substring(space + 1).Trim();
            header[key] = value;
            float bpm;
            // #BPMxx entries fill the table that channel 08 ids look up, keyed by the two
            // characters after BPM.
            if (key.Length == 5 && key.StartsWith("BPM") && float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out bpm))
            {
                bpmTable[key.Substring(3)] = bpm;
            }
        }

        // Bar lengths (channel 02) first, since every position depends on where its bar starts.
        int lastMeasure = 0;
        foreach (var o in objects)
        {
            lastMeasure = System.Math.Max(lastMeasure, o.measure);
            float rate;
            if (o.channel == 0x02 && float.TryParse(o.data, NumberStyles.Float, CultureInfo.InvariantCulture, out rate))
            {
                // A rate of 0.75 gives a 3-beat bar.
                measureBarLength[o.measure] = 4f * rate;
            }
        }
        // measureStart[m] is the beat at which bar m starts: with a 3-beat bar 1, bar 2 starts at
        // 4 + 3 = 7.
        float[] measureStart = new float[MEASURES + 1];
        for (int m = 0; m < MEASURES; m++)
        {
            measureStart[m + 1] = measureStart[m] + measureBarLength[m];
        }
        // Bar lines run up to the start of the bar after the last one used.
        for (int m = 0; m <= lastMeasure + 1 && m < MEASURES; m++)
        {
            measureLine.Add(measureStart[m]);
        }

        float headerBpm;
        if (!header.ContainsKey("BPM") || !float.TryParse(header["BPM"], NumberStyles.Float, CultureInfo.InvariantCulture, out headerBpm))
        {
            headerBpm = 130f;
        }
        bpms.Add(new BpmChange(0, headerBpm, 1f));

        List<(int channel, float beat)> longObjects = new List<(int, float)>();
        foreach (var o in objects)
        {
            // Each id is two characters; an odd last character is dropped, and 00 is an empty
            // slot.
            int count = o.data.Length / 2;
            for (int i = 0; i < count; i++)
            {
                string id = o.data.Substring(i * 2, 2).ToUpper();
                if (id == "00")
                {
                    continue;
                }
                // The slot's share of its bar: the second of two ids in a 4-beat bar starting at 7
                // lands on 7 + 4 * 1 / 2 = 9.
                float beat = measureStart[o.measure] + measureBarLength[o.measure] * i / count;
                int hexBpm;
                // Channel 03 holds the tempo itself in hex (78 is 120); channel 08 holds an id
                // into the #BPMxx table.
                if (o.channel == 0x03 && int.TryParse(id, NumberStyles.HexNumber, null, out hexBpm))
                {
                    bpms.Add(new BpmChange(beat, hexBpm, 1f));
                }
                else if (o.channel == 0x08 && bpmTable.ContainsKey(id))
                {
                    bpms.Add(new BpmChange(beat, bpmTable[id], 1f));
                }
                else if (LANES.ContainsKey(o.channel))
                {
                    bmsNoteDatas.Add(new NoteState(beat, beat, LANES[o.channel], NoteKind.Single));
                }
                else if (LANES.ContainsKey(o.channel - 0x40))
                {
                    longObjects.Add((o.channel, beat));
                }
            }
        }
        // Long notes come in pairs on one channel: the first object starts one, the next ends it.
        foreach (var lane in longObjects.GroupBy(l => l.channel))
        {
            List<float> beats = lane.Select(l => l.beat).OrderBy(b => b).ToList();
            // An unpaired last object on a channel makes no note.
            for (int i = 0; i + 1 < beats.Count; i += 2)
            {
                bmsNoteDatas.Add(new NoteState(beats[i], beats[i + 1], LANES[lane.Key - 0x40], NoteKind.Long));
            }
        }

        bpms = bpms.OrderBy(b => b.Beat).ToList();
        bmsNoteDatas = bmsNoteDatas.OrderBy(n => n.Position).ToList();
        // The first entry that is not the header's own object, even at beat 0; at the header
        // tempo, beat 8 at 120 BPM gives 4 s.
        BpmChange firstChange = bpms.FirstOrDefault(b => b != bpms[0]);
        firstbpmchangetime = firstChange == null ? 0f : firstChange.Beat * 60f / headerBpm;
        firstmeasurebarlength = measureBarLength[0] * 60f / headerBpm;
    }
}
