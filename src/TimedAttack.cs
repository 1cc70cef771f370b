// Pearl's and Amethyst's combos name their hits TimedAttack, the type that GarnetBasicAttack declares
// for its own combo's hits; this alias lets the whole game see it under that name.
global using TimedAttack = GarnetBasicAttack.TimedAttack;
