/*
 * Derives three star thresholds from a target score: 65% and 80% of it, each rounded down to a
 * multiple of 10, and the full score.
 */
using System;

[Serializable]
public class ScoresData
{
    public int Stars = 0;
    public int StarPoints = 0;

    public int[] StarPointsNeeded = new int[3];

    public ScoresData(int scores)
    {
        StarPoints = 0;
        StarPointsNeeded = new int[3];
        // A non-positive target becomes 2000, which gives 1300, 1600 and 2000. A target of 1234
        // gives 800, 980 and 1234.
        if (scores <= 0)
        {
            scores = 2000;
        }

        double star2 = scores * 0.65;
        star2 /= 10;
        StarPointsNeeded[0] = ((int)star2) * 10;
        float star3 = scores * 0.8f;
        star3 /= 10;
        StarPointsNeeded[1] = ((int)star3) * 10;
        StarPointsNeeded[2] = scores;

        Stars = 0;
    }
}
