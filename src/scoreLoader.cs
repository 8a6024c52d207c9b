using UnityEngine.Audio;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class scoreLoader : MonoBehaviour
{
    GameObject pointText;
    GameObject heatText;
    GameObject highText;

    int totalPoints;
    int totalHeat;
    bool isNewScore;

    Image heatBar;


    List<int> highScores = new List<int>();
    
    
    AudioSource replikSource;

    public AudioClip[] nyHighScoreSounds;
    public AudioMixerGroup fxMixer;


    void Start()
    {
        //add audio source 
        replikSource = gameObject.AddComponent<AudioSource>();
        //output to fx mixer
        replikSource.outputAudioMixerGroup = fxMixer;


        //find player score and print it on text element with tag pointtext
        pointText = GameObject.FindGameObjectWithTag("pointText");
        //if the text component exsists then it is the main scene
        if (pointText != null)
        {
            // Missing key reads as 0, so a first run shows 0 points.
            totalPoints = PlayerPrefs.GetInt("score");
            totalHeat = PlayerPrefs.GetInt("heat");
            // A game's score enters the table once, not again each time this scene loads.
            isNewScore = PlayerPrefs.GetInt("scoreEntered") == 0;
            PlayerPrefs.SetInt("scoreEntered", 1);

            //we print the text
            pointText.GetComponent<Text>().text = totalPoints + " Points";
            
            
        }

        //inti heat bar
        heatBar = GameObject.Find("Heat Bar Fluid").GetComponent<Image>();
        if (totalHeat == 0)
        {
            // fillAmount is clamped to 0..1, so 100 shows a full bar.
            heatBar.fillAmount = 100f;
        }
        else
        {
            heatBar.fillAmount = totalHeat / 100f;
        }

        highText = GameObject.FindGameObjectWithTag("highScoreText");
            
        string highScoreString = string.Empty;
            
        #region highscore insert new score calculation
        // Unset slots read as 0, so any score of 0 or more enters an empty table.
        highScores.Insert(0,PlayerPrefs.GetInt("high0"));
        highScores.Insert(1, PlayerPrefs.GetInt("high1"));
        highScores.Insert(2, PlayerPrefs.GetInt("high2"));
        highScores.Insert(3, PlayerPrefs.GetInt("high3"));
        highScores.Insert(4, PlayerPrefs.GetInt("high4"));

            highScoreString = "Highscores \n";
            int shift =0;
            bool isInserted = false;

            // Merge the new score into the sorted table. Example: table 50,40,30,20,10 and score
            // 35 gives 50,40,35,30,20; the 10 drops out.
            for (int i = 0; i < highScores.Count; i++)
            {
                // Using >= puts a tied new score above the old equal one. isInserted keeps it to
                // one insert per round.
                if (isNewScore && totalPoints >=  highScores[i] && isInserted == false)
                {
                   highScoreString = highScoreString + "<b><i>" + (i+1) + ". " + totalPoints + "</i></b>" + " \r\n";

                   // From here each slot takes the old entry one place up, shifting the rest down
                   // by one.
                   shift = -1;
                   isInserted = true;
                   PlayerPrefs.SetInt("high" + i, totalPoints);

                   PlayNyHighScore();
               }
                else if(i+shift <= highScores.Count-1)
                {
                   highScoreString = highScoreString + (i + 1) + ". " + highScores[i + shift] + "\r\n";
                    PlayerPrefs.SetInt("high" + i, highScores[i + shift]);
                }
            }
        #endregion

        //we print the text
        highText.GetComponent<Text>().text = highScoreString;


    }
    void PlayNyHighScore()
    {
        // Needs at least one clip; the int Random.Range excludes the max, so every index is valid.
        replikSource.clip = nyHighScoreSounds[Random.Range(0, nyHighScoreSounds.Length)];
        replikSource.Play();
    }
}
