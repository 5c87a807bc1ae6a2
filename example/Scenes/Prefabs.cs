// Prefabs of the game scenes (the ten animals and the bush), kept out of the scene as Unity keeps prefabs:
// children of an inactive holder, so they never wake; Instantiate copies them active.
using UnityEngine;

static partial class Scenes {
	// Indexed by user_char, as the scripts' own name lists.
	public static readonly string[] AnimalNames = { "Bull", "Cow", "Duck", "Goat", "Hen", "Horse", "Pig", "Rabbit", "Rooster", "Sheep" };

	// One animal as its prefab is made: Animator, AudioSource + AnimalSound with its clips, AnimalChildObj with the
	// hidden stun and apple objects, and the model's SkinnedMeshRenderer child.
	public static GameObject Animal(int i, Transform parent) {
		string n = AnimalNames[i];
		var go = Kit.Obj(n, parent);
		Kit.Add<Animator>(go);
		Kit.Add<AudioSource>(go);
		var s = Kit.Add<AnimalSound>(go);
		s.eatSound = Kit.Clip(n + "Eat"); s.comeSound = Kit.Clip(n + "Come"); s.hideSound = Kit.Clip(n + "Hide");
		s.returnSound = Kit.Clip(n + "Return"); s.stunSound = Kit.Clip(n + "Stun");
		var c = Kit.Add<AnimalChildObj>(go);
		c.stunObj = Kit.Obj("Stun", go.transform, false);
		c.apple = Kit.Obj("Apple", go.transform, false);
		Kit.Add<SkinnedMeshRenderer>(Kit.Obj(n + "Model", go.transform));
		return go;
	}

	// The inactive holder of a scene's prefabs.
	public static Transform PrefabHolder() { return Kit.Obj("Prefabs", null, false).transform; }

	// Fills an AnimalObjectCtrl: the ten animal prefabs and the bush prefab in holder, the view and bush places.
	public static AnimalObjectCtrl Animals(GameObject on, Transform holder, Transform view, Transform bushPos) {
		var a = Kit.Add<AnimalObjectCtrl>(on);
		for (int i = 0; i < 10; i++) a.animals[i] = Animal(i, holder);
		a.bush = Kit.Obj("Bush", holder);
		Kit.Add<MeshRenderer>(a.bush);
		a.viewTr = view;
		a.bushTr = bushPos;
		return a;
	}
}
