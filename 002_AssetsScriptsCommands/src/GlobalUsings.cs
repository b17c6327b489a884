global using GameHolder = MainGameHolder;
