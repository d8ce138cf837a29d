/*
 * Holds a player's id, name, score and the cube GameObject that stands for them, and moves that
 * cube from acceleration readings passed as boxed floats. The handlers keep the cube within x and
 * z from -5 to 5 and y from -3 to 5. The cube must be assigned before any handler runs.
 */
using UnityEngine;

public class Player {
	private int _id;
	private string _name;
	private int _score;
	private GameObject _cube;
	public string option = string.Empty;

	public Player(int id, string name){
		_id = id;
		_name = name;
		_score = 0;
	}
	public int id{get{return _id;}}
	public string name{get{return _name;}}
	public int score{
		get{ return _score;}
		set{ _score = value;}
	}
	public GameObject cube{
		get{ return _cube;}
		set{ _cube = value;}
	}
	
	// as player moved, update cube to follow
	public void OnAccelerateX (object acceleration){
		if(acceleration != null){
			Transform t = _cube.transform;
			// Inside the range the cube moves a twentieth of the reading along the camera's right
			// axis, so 0.4 moves it 0.02 units. A step can end past a limit; the next call then
			// snaps it onto that limit.
			if(t.position.x <= 5 && t.position.x >= (-5)){
				// Unboxing needs a boxed float; a boxed double or int throws InvalidCastException.
				float newAcceleration = (float)acceleration;
				t.Translate (Vector3.right * newAcceleration / 20, Camera.main.transform);
			}else{
				if(t.position.x > 5){
					t.position = new Vector3(5, t.position.y, t.position.z);
				}
				if(t.position.x < (-5)){
					t.position = new Vector3(-5, t.position.y, t.position.z);
				}
			}
		}
	}

	public void OnAccelerateY (object acceleration){
		if(acceleration != null){
			Transform t = _cube.transform;
			if(t.position.y <= 5 && t.position.y >= (-3)){
				float newAcceleration = (float)acceleration;
				t.Translate (Vector3.up * newAcceleration / 20, Camera.main.transform);
			}else{
				if(t.position.y > 5){
					t.position = new Vector3(t.position.x, 5, t.position.z);
				}
				if(t.position.y < (-3)){
					t.position = new Vector3(t.position.x, -3, t.position.z);
				}
			}
		}
	}
	
	public void OnAccelerateZ (object acceleration){
		if(acceleration != null){
			Transform t = _cube.transform;
			if(t.position.z <= 5 && t.position.z >= (-5)){
				float newAcceleration = (float)acceleration;
				t.Translate (Vector3.forward * newAcceleration / 20, Camera.main.transform);
			}else{
				if(t.position.z > 5){
					t.position = new Vector3(t.position.x, t.position.y, 5);
				}
				if(t.position.z < (-5)){
					t.position = new Vector3(t.position.x, t.position.y, -5);
				}
			}
		}
	}
}
