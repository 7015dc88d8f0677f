using UnityEngine;
using UnityEngine.UI;
 
public class DebugJoysticks : MonoBehaviour
{
	public Text outputText;

    void Awake()
    {
		//@IMPORTANT: Only calling GetJoystickNames once here due to a bug with the PS4 controller
		//This works better with the xbone wireless controller, too.
		GetJoystickNames();
    }

    void GetJoystickNames()
	{
		outputText.text = ""; //Clear the console
		string[] joystickNames = Input.GetJoystickNames();
		Debug.Log("Connected Joysticks: " + joystickNames.Length);
		for (int x = 0; x < joystickNames.Length; x++)
		{
			outputText.text += "Joystick" + (x+1) + " = " + joystickNames[x] + "\n";
		}
	}

    // Update is called once per frame
    void Update()
    {
		if(outputText.text.Length > 512)
		{
			outputText.text = "";
			GetJoystickNames();
		}

		//--------------------------------------------------
		// Joystick button presses
		//--------------------------------------------------

		int KeyCodeNum = (int)KeyCode.Joystick1Button0;
		int joystickNumber = 1;
		int joystickBtnNum = 0;

#if UNITY_PS4
		KeyCodeNum = 750;
#endif

		string result = "";
		//Go through each joystick
		for(int j = 1; j <= 1; j++)
		{
			float AxisH = Input.GetAxisRaw("Horizontal" + j );
			float AxisV = Input.GetAxisRaw("Vertical" + j );
			if(AxisH != 0)
			{
				result += "J" + j + " Horizontal :" + AxisH.ToString("0.00") + "\n";
			}
			if(AxisV != 0)
			{
				result += "J" + j + " Vertical :" + AxisV.ToString("0.00") + "\n";
			}
		}
		if(result != "")
		{
			outputText.text += result;
		}


		result = "";
		//Go through each key
		for(int i = 0; i < 60; i++)
		{
			if(Input.GetKeyDown( (KeyCode)(KeyCodeNum+i) ) )
			{
				result += "Pressed! buttonNum " + joystickBtnNum + " Keycode+i " + (KeyCodeNum+i) +" Joystick " + joystickNumber + " Button " + (joystickBtnNum) + " @" + Time.time + "\n";
			}
			joystickBtnNum++;
			if(joystickBtnNum == 20)
			{
				joystickBtnNum = 0;
				joystickNumber++;
			}
		}
		if(result != "")
		{
			outputText.text += result;
		}
    }
}
