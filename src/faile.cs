using System;
using System.Text;
using UnityEngine;

/// <summary>
/// The game's chess engine. It keeps its own copy of the position on a 10x12 mailbox (square
/// 10 * (cz + 1) + cx for the board's cx, cz 1..8), judges moves by the full rules, finds the
/// computer's move with an alpha-beta search spread over frames, and ends the game on mate or
/// stalemate.
/// </summary>
[System.Serializable]
public class faile : MonoBehaviour
{
	public static faile instance;
	public static bool StartThinking;
	public static bool StopThinking;
	public static bool Thinking;
	public static bool SearchRootOn;
	public static bool SearchRootStart;
	public static int BoardScorePromoteType = Config.PIECE_QUEEN;

	const int EMPTY = 0, PAWN = 1, KNIGHT = 2, BISHOP = 3, ROOK = 4, QUEEN = 5, KING = 6, BLACK = 8, OFF = 16;
	const int FLAG_DOUBLE = 1, FLAG_EP = 2, FLAG_CASTLE = 3;
	const int INF = 100000, MATE = 50000, MAX_PLY = 64, NODES_PER_FRAME = 20000;
	const string LETTERS = ".PNBRQK";
	static readonly int[] KnightDirs = { -21, -19, -12, -8, 8, 12, 19, 21 };
	static readonly int[] KingDirs = { -11, -10, -9, -1, 1, 9, 10, 11 };
	static readonly int[] DiagDirs = { -11, -9, 9, 11 };
	static readonly int[] OrthDirs = { -10, -1, 1, 10 };
	static readonly int[] Value = { 0, 100, 320, 330, 500, 900, 0 };
	static readonly int[] StartRank = { ROOK, KNIGHT, BISHOP, QUEEN, KING, BISHOP, KNIGHT, ROOK };

	static int[] board = new int[120];
	static int[] castleMask = new int[120];
	static int side, castle, ep, hply, compMove;
	static int[] kingSq = new int[2];
	static int[] histMove = new int[4096], histCap = new int[4096], histCastle = new int[4096], histEp = new int[4096];
	static int[] moveBuf = new int[MAX_PLY * 256], orderBuf = new int[MAX_PLY * 256], killer = new int[MAX_PLY];
	static int[] rootMoves = new int[256];
	static int rootCount, rootIdx, rootDepth, maxDepth, rootAlpha, rootBest;
	static long nodes;

	public virtual void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// Ends a search on StopThinking, examines the position for mate or stalemate once the board
	/// has settled after a move, and starts or continues the computer's search.
	/// </summary>
	public virtual void Update()
	{
		if (StopThinking)
		{
			StopThinking = StartThinking = Thinking = false;
		}
		Board b = Board.BoardMain;
		if (SearchRootOn || SearchRootStart)
		{
			if (b == null || b.game != 0) SearchRootOn = SearchRootStart = false;
			else if (b.cycling == 0 && !b.promotionPending)
			{
				SearchRootOn = SearchRootStart = false;
				Examine();
			}
			return;
		}
		if (StartThinking && !Thinking && b != null && b.game == 0)
		{
			StartThinking = false;
			BeginSearch();
		}
		if (Thinking) SearchStep();
	}

	/// <summary>
	/// Sets up the start position and forgets the moves, any search and any pending examination.
	/// </summary>
	public static void faile_init()
	{
		for (int i = 0; i < 120; i++)
		{
			int cx = i % 10, row = i / 10;
			board[i] = (cx == 0 || cx == 9 || row < 2 || row > 9) ? OFF : EMPTY;
			castleMask[i] = 15;
		}
		for (int cx = 1; cx <= 8; cx++)
		{
			board[20 + cx] = StartRank[cx - 1] | BLACK;
			board[30 + cx] = PAWN | BLACK;
			board[80 + cx] = PAWN;
			board[90 + cx] = StartRank[cx - 1];
		}
		castleMask[95] = 12; castleMask[98] = 14; castleMask[91] = 13;
		castleMask[25] = 3; castleMask[28] = 11; castleMask[21] = 7;
		kingSq[0] = 95; kingSq[1] = 25;
		side = 0; castle = 15; ep = 0; hply = 0; compMove = 0;
		StartThinking = Thinking = SearchRootOn = SearchRootStart = false;
	}

	/// <summary>
	/// Judges the move in board coordinates: true when it is legal for the side to move. promote
	/// is a neutral piece type of Config (a pawn reaching the last rank without one becomes a
	/// queen). Unless testOnly, the move is made and the new position is to be examined.
	/// </summary>
	public static bool manual_move(int fromX, int fromZ, int toX, int toZ, int promote, bool testOnly, bool promoting)
	{
		int from = 10 * (fromZ + 1) + fromX, to = 10 * (toZ + 1) + toX;
		int want = (compMove != 0) ? (compMove >> 14) & 7 : PromoCode(promote);
		if (want == 0) want = QUEEN;
		int end = Gen(0, false);
		for (int i = 0; i < end; i++)
		{
			int m = moveBuf[i], promo = (m >> 14) & 7;
			if ((m & 127) != from || ((m >> 7) & 127) != to || (promo != 0 && promo != want)) continue;
			if (!Make(m)) return false;
			if (testOnly) Unmake();
			else
			{
				Thinking = false;
				SearchRootStart = SearchRootOn = true;
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Takes back the last n moves.
	/// </summary>
	public virtual void undo(int n)
	{
		Thinking = false;
		for (; n > 0 && hply > 0; n--) Unmake();
	}

	/// <summary>
	/// A move as the server and the peer exchange it, e.g. "e2e4" or "e7e8Q" (lower case letter
	/// unless upperCase).
	/// </summary>
	public static string convert_move_coord_to_string(int fromX, int fromZ, int toX, int toZ, int promote, bool upperCase)
	{
		string s = "" + (char)('a' + fromX - 1) + (9 - fromZ) + (char)('a' + toX - 1) + (9 - toZ);
		int p = PromoCode(promote);
		if (p != 0) s += upperCase ? LETTERS[p] : char.ToLower(LETTERS[p]);
		return s;
	}

	public static int ConvertChessNotationToCoordinateX(string move, bool sourceSquare)
	{
		return char.ToLower(move[sourceSquare ? 0 : 2]) - 'a' + 1;
	}

	public static int ConvertChessNotationToCoordinateZ(string move, bool sourceSquare)
	{
		return 9 - (move[sourceSquare ? 1 : 3] - '0');
	}

	public static string comp_to_coord(move_s m)
	{
		return convert_move_coord_to_string(m.from % 10, m.from / 10 - 1, m.target % 10, m.target / 10 - 1, ConfigType(m.promoted), false);
	}

	/// <summary>
	/// Logs the position, rank 8 first, white upper case.
	/// </summary>
	public static void display_board(int n)
	{
		StringBuilder s = new StringBuilder();
		for (int cz = 1; cz <= 8; cz++)
		{
			s.Append(9 - cz).Append(' ');
			for (int cx = 1; cx <= 8; cx++)
			{
				int p = board[10 * (cz + 1) + cx];
				s.Append((p & BLACK) != 0 ? char.ToLower(LETTERS[p & 7]) : LETTERS[p & 7]);
			}
			s.Append('\n');
		}
		s.Append("  abcdefgh ").Append(side == 0 ? "white" : "black").Append(" to move");
		Board.Log(s.ToString());
	}

	static int PromoCode(int type)
	{
		type = Misc.NEUTRAL(type);
		if (type == Config.PIECE_QUEEN) return QUEEN;
		if (type == Config.PIECE_ROOK) return ROOK;
		if (type == Config.PIECE_BISHOP) return BISHOP;
		if (type == Config.PIECE_KNIGHT) return KNIGHT;
		return 0;
	}

	static int ConfigType(int code)
	{
		return code == QUEEN ? Config.PIECE_QUEEN : code == ROOK ? Config.PIECE_ROOK : code == BISHOP ? Config.PIECE_BISHOP : code == KNIGHT ? Config.PIECE_KNIGHT : 0;
	}

	/// <summary>
	/// Sets Board.BoardMain.game when the side to move has no legal move: 1 when white is mated,
	/// 2 when black is, 10 on stalemate.
	/// </summary>
	static void Examine()
	{
		int end = Gen(0, false);
		for (int i = 0; i < end; i++)
		{
			if (Make(moveBuf[i]))
			{
				Unmake();
				return;
			}
		}
		bool check = Attacked(kingSq[side], side ^ 1);
		Board.BoardMain.game = check ? (side == 0 ? 1 : 2) : 10;
		Board.Log("faile: " + (check ? "checkmate" : "stalemate") + ", game=" + Board.BoardMain.game);
	}

	static int Pack(int from, int to, int promo, int flag)
	{
		return from | (to << 7) | (promo << 14) | (flag << 17);
	}

	static int AddPawn(int n, int from, int to, bool last, int flag)
	{
		if (!last)
		{
			moveBuf[n++] = Pack(from, to, 0, flag);
			return n;
		}
		for (int p = QUEEN; p >= KNIGHT; p--) moveBuf[n++] = Pack(from, to, p, 0);
		return n;
	}

	/// <summary>
	/// Writes the pseudo-legal moves of the side to move (only captures and promotions by capture
	/// when capsOnly) into moveBuf from n on, and returns the end.
	/// </summary>
	static int Gen(int n, bool capsOnly)
	{
		int me = side * BLACK, fwd = (side == 0) ? -10 : 10;
		for (int sq = 21; sq < 99; sq++)
		{
			int p = board[sq];
			if (p == EMPTY || p == OFF || (p & BLACK) != me) continue;
			int t = p & 7;
			if (t == PAWN)
			{
				int to = sq + fwd;
				bool last = to < 30 || to > 90;
				for (int c = -1; c <= 1; c += 2)
				{
					int q = board[to + c];
					if (to + c == ep) n = AddPawn(n, sq, to + c, false, FLAG_EP);
					else if (q != EMPTY && q != OFF && (q & BLACK) != me) n = AddPawn(n, sq, to + c, last, 0);
				}
				if (!capsOnly && board[to] == EMPTY)
				{
					n = AddPawn(n, sq, to, last, 0);
					if ((side == 0 ? sq > 80 : sq < 40) && board[to + fwd] == EMPTY) moveBuf[n++] = Pack(sq, to + fwd, 0, FLAG_DOUBLE);
				}
				continue;
			}
			int[] dirs = (t == KNIGHT) ? KnightDirs : (t == BISHOP) ? DiagDirs : (t == ROOK) ? OrthDirs : KingDirs;
			bool slide = t == BISHOP || t == ROOK || t == QUEEN;
			foreach (int d in dirs)
			{
				for (int to = sq + d; ; to += d)
				{
					int q = board[to];
					if (q == OFF) break;
					if (q != EMPTY)
					{
						if ((q & BLACK) != me) moveBuf[n++] = Pack(sq, to, 0, 0);
						break;
					}
					if (!capsOnly) moveBuf[n++] = Pack(sq, to, 0, 0);
					if (!slide) break;
				}
			}
			if (t == KING && !capsOnly && sq == (side == 0 ? 95 : 25) && !Attacked(sq, side ^ 1))
			{
				int r = (side == 0) ? 1 : 4;
				if ((castle & r) != 0 && board[sq + 1] == EMPTY && board[sq + 2] == EMPTY && !Attacked(sq + 1, side ^ 1)) moveBuf[n++] = Pack(sq, sq + 2, 0, FLAG_CASTLE);
				if ((castle & r * 2) != 0 && board[sq - 1] == EMPTY && board[sq - 2] == EMPTY && board[sq - 3] == EMPTY && !Attacked(sq - 1, side ^ 1)) moveBuf[n++] = Pack(sq, sq - 2, 0, FLAG_CASTLE);
			}
		}
		return n;
	}

	/// <summary>
	/// True when side by (0 white, 1 black) attacks square sq.
	/// </summary>
	static bool Attacked(int sq, int by)
	{
		int c = by * BLACK, pawnSq = (by == 0) ? sq + 10 : sq - 10;
		if (board[pawnSq - 1] == (PAWN | c) || board[pawnSq + 1] == (PAWN | c)) return true;
		foreach (int d in KnightDirs) if (board[sq + d] == (KNIGHT | c)) return true;
		foreach (int d in KingDirs)
		{
			int to = sq + d;
			if (board[to] == (KING | c)) return true;
			while (board[to] == EMPTY) to += d;
			int q = board[to];
			if (q == (QUEEN | c) || q == (((d == -11 || d == -9 || d == 9 || d == 11) ? BISHOP : ROOK) | c)) return true;
		}
		return false;
	}

	/// <summary>
	/// Makes a pseudo-legal move; a move that leaves the mover's king attacked is taken back and
	/// false returned.
	/// </summary>
	static bool Make(int m)
	{
		int from = m & 127, to = (m >> 7) & 127, promo = (m >> 14) & 7, flag = m >> 17, p = board[from];
		histMove[hply] = m; histCap[hply] = board[to]; histCastle[hply] = castle; histEp[hply] = ep;
		hply++;
		board[to] = (promo != 0) ? promo | (p & BLACK) : p;
		board[from] = EMPTY;
		if (flag == FLAG_EP) board[to + ((side == 0) ? 10 : -10)] = EMPTY;
		else if (flag == FLAG_CASTLE)
		{
			int rf = (to > from) ? to + 1 : to - 2, rt = (to > from) ? to - 1 : to + 1;
			board[rt] = board[rf];
			board[rf] = EMPTY;
		}
		if ((p & 7) == KING) kingSq[side] = to;
		castle &= castleMask[from] & castleMask[to];
		ep = (flag == FLAG_DOUBLE) ? (from + to) / 2 : 0;
		side ^= 1;
		if (Attacked(kingSq[side ^ 1], side))
		{
			Unmake();
			return false;
		}
		return true;
	}

	static void Unmake()
	{
		hply--;
		side ^= 1;
		int m = histMove[hply], from = m & 127, to = (m >> 7) & 127, promo = (m >> 14) & 7, flag = m >> 17, p = board[to];
		if (promo != 0) p = PAWN | (p & BLACK);
		board[from] = p;
		board[to] = histCap[hply];
		if (flag == FLAG_EP) board[to + ((side == 0) ? 10 : -10)] = PAWN | ((side ^ 1) * BLACK);
		else if (flag == FLAG_CASTLE)
		{
			int rf = (to > from) ? to + 1 : to - 2, rt = (to > from) ? to - 1 : to + 1;
			board[rf] = board[rt];
			board[rt] = EMPTY;
		}
		if ((p & 7) == KING) kingSq[side] = from;
		castle = histCastle[hply];
		ep = histEp[hply];
	}

	static int Centre(int x)
	{
		return (x <= 4) ? 4 - x : x - 5;
	}

	/// <summary>
	/// Material and placement, from the side to move's view.
	/// </summary>
	static int Eval()
	{
		int s = 0, phase = 0;
		for (int sq = 21; sq < 99; sq++)
		{
			int p = board[sq];
			if (p == EMPTY || p == OFF) continue;
			int t = p & 7, c = p >> 3, file = sq % 10, rank = (c == 1) ? sq / 10 - 1 : 10 - sq / 10;
			int centre = 6 - Centre(file) - Centre(rank), v = Value[t];
			if (t == PAWN) v += ((rank > 4) ? (rank - 4) * (rank - 4) * 10 : 0) + (rank - 2) * ((file == 4 || file == 5) ? 8 : (file == 3 || file == 6) ? 3 : 0);
			else if (t == KNIGHT) v += centre * 6 - ((rank == 1) ? 10 : 0);
			else if (t == BISHOP) v += centre * 3 - ((rank == 1) ? 10 : 0);
			else if (t == ROOK) v += (rank == 7) ? 15 : 0;
			else if (t == QUEEN) v += centre * 2;
			if (t != PAWN && t != KING) phase += Value[t];
			s += (c == side) ? v : -v;
		}
		for (int c = 0; c < 2; c++)
		{
			int file = kingSq[c] % 10, rank = (c == 1) ? kingSq[c] / 10 - 1 : 10 - kingSq[c] / 10, v;
			if (phase > 2600) v = (rank == 1) ? ((file <= 3 || file >= 7) ? 20 : 0) : -20 * (rank - 1);
			else v = (6 - Centre(file) - Centre(rank)) * 8;
			s += (c == side) ? v : -v;
		}
		return s;
	}

	/// <summary>
	/// Scores the moves from start to end for ordering: captures by victim then attacker,
	/// promotions, the killer move.
	/// </summary>
	static void Order(int start, int end, int ply)
	{
		for (int i = start; i < end; i++)
		{
			int m = moveBuf[i], to = (m >> 7) & 127, victim = ((m >> 17) == FLAG_EP) ? PAWN : board[to] & 7, score = 0;
			if (victim != 0) score = 1000 + victim * 10 - (board[m & 127] & 7);
			if (((m >> 14) & 7) == QUEEN) score += 900;
			if (m == killer[ply]) score += 500;
			orderBuf[i] = score;
		}
	}

	/// <summary>
	/// Brings the best scored move of i..end to i and returns it.
	/// </summary>
	static int Pick(int i, int end)
	{
		int b = i;
		for (int j = i + 1; j < end; j++) if (orderBuf[j] > orderBuf[b]) b = j;
		int m = moveBuf[b], s = orderBuf[b];
		moveBuf[b] = moveBuf[i]; orderBuf[b] = orderBuf[i];
		moveBuf[i] = m; orderBuf[i] = s;
		return m;
	}

	static int Quiesce(int alpha, int beta, int ply)
	{
		nodes++;
		int stand = Eval();
		if (stand >= beta || ply >= MAX_PLY - 1) return stand;
		if (stand > alpha) alpha = stand;
		int start = ply * 256, end = Gen(start, true);
		Order(start, end, ply);
		for (int i = start; i < end; i++)
		{
			if (!Make(Pick(i, end))) continue;
			int score = -Quiesce(-beta, -alpha, ply + 1);
			Unmake();
			if (score >= beta) return score;
			if (score > alpha) alpha = score;
		}
		return alpha;
	}

	static int Search(int depth, int alpha, int beta, int ply)
	{
		if (depth <= 0) return Quiesce(alpha, beta, ply);
		nodes++;
		int start = ply * 256, end = Gen(start, false), legal = 0;
		Order(start, end, ply);
		for (int i = start; i < end; i++)
		{
			int m = Pick(i, end);
			if (!Make(m)) continue;
			int score = (legal++ == 0) ? -Search(depth - 1, -beta, -alpha, ply + 1) : -Search(depth - 1, -alpha - 1, -alpha, ply + 1);
			if (score > alpha && score < beta && legal > 1) score = -Search(depth - 1, -beta, -alpha, ply + 1);
			Unmake();
			if (score >= beta)
			{
				if (orderBuf[i] < 1000) killer[ply] = m;
				return score;
			}
			if (score > alpha) alpha = score;
		}
		if (legal == 0) return Attacked(kingSq[side], side ^ 1) ? -MATE + ply : 0;
		return alpha;
	}

	/// <summary>
	/// Collects the legal root moves and sets the depth from Menu.aiLevel (2 to 5 plies).
	/// </summary>
	static void BeginSearch()
	{
		int end = Gen(0, false);
		Order(0, end, 0);
		rootCount = 0;
		for (int i = 0; i < end; i++)
		{
			int m = Pick(i, end);
			if (!Make(m)) continue;
			Unmake();
			rootMoves[rootCount++] = m;
		}
		if (rootCount == 0)
		{
			Examine();
			return;
		}
		maxDepth = Math.Max(2, Math.Min(5, 2 + (int)(Menu.aiLevel * 3f + 0.5f)));
		rootDepth = 1;
		rootIdx = 0;
		rootAlpha = -INF;
		rootBest = 0;
		Thinking = true;
	}

	/// <summary>
	/// Searches root moves until this frame's node budget is spent; after the last iteration the
	/// best move is played.
	/// </summary>
	static void SearchStep()
	{
		long budget = nodes + NODES_PER_FRAME;
		while (nodes < budget)
		{
			Make(rootMoves[rootIdx]);
			int score = (rootIdx == 0) ? -Search(rootDepth - 1, -INF, INF, 1) : -Search(rootDepth - 1, -rootAlpha - 1, -rootAlpha, 1);
			if (score > rootAlpha && rootIdx > 0) score = -Search(rootDepth - 1, -INF, -rootAlpha, 1);
			Unmake();
			if (score > rootAlpha)
			{
				rootAlpha = score;
				rootBest = rootIdx;
			}
			if (++rootIdx < rootCount) continue;
			int best = rootMoves[rootBest];
			Array.Copy(rootMoves, 0, rootMoves, 1, rootBest);
			rootMoves[0] = best;
			if (rootDepth >= maxDepth || rootCount == 1 || rootAlpha > MATE - MAX_PLY)
			{
				PlayBest();
				return;
			}
			rootDepth++;
			rootIdx = 0;
			rootAlpha = -INF;
			rootBest = 0;
		}
	}

	/// <summary>
	/// Plays the best root move on the board as a player's move is played; should the board
	/// refuse it, the next one is tried.
	/// </summary>
	static void PlayBest()
	{
		Thinking = false;
		for (int i = 0; i < rootCount; i++)
		{
			int m = rootMoves[i], from = m & 127, to = (m >> 7) & 127, promo = (m >> 14) & 7;
			int id = Board.BoardMain.FindPiece(from % 10, from / 10 - 1);
			if (id == -1) continue;
			BoardScorePromoteType = (promo != 0) ? ConfigType(promo) : Config.PIECE_QUEEN;
			move_s ms = new move_s();
			ms.from = from;
			ms.target = to;
			ms.promoted = promo;
			Board.Log("faile: depth " + rootDepth + ", score " + rootAlpha + ", move " + comp_to_coord(ms));
			compMove = m;
			bool moved = Pieces.MovePiece(Board.BoardMain.pieces[id], to % 10, to / 10 - 1, false, null, true);
			compMove = 0;
			if (moved) return;
		}
		Board.Log("faile: the board refused every move");
	}
}
