// The game objects: lists, matrices and boxes, swords, enemies, shots, effects, items, things,
// point sprites, the stage's ground and the scene destructors.
// A list is {head @0, tail @4, current @8}; a node's next pointer is the last field of its object.
using System;

internal unsafe partial class Module
{
    public static int endingAnimFrames;
    public static int optionLevel;
    /// <summary>
    /// rm and ri look the enemy's hand up in the frame tree by this name.
    /// </summary>
    public static sbyte *handFrame = AnsiString("Hand");

    // Adds a zeroed node of size bytes (next at +next) at the tail of a list and makes it current.
    public static unsafe byte *AddNode(void *self, uint size, int next)
    {
        // With an empty list the node becomes the head; otherwise the old tail's next field, at
        // +next, points to it. Either way it becomes the tail and the current node, so the caller
        // can set it up through the list right away. Example: adding B to [A] gives head A, A.next
        // = B, and tail and current B.
        byte *node = (byte*)@new(size);
        if (*(byte**)self == null)
        {
            *(byte**)self = node;
        }
        else
        {
            *(byte**)(*(byte**)((byte*)self + 4) + next) = node;
        }

        *(byte**)((byte*)self + 4) = node;
        *(byte**)((byte*)self + 8) = node;
        return (node);
    }

    // Unlinks node from a list; returns the node before it (null at the head).
    public static unsafe byte *UnlinkNode(void *self, void *node, int next)
    {
        // node must be in the list, since the walk stops only when it reaches node. The removed
        // node's own next is left as it was, so callers read it before deleting. If node was the
        // tail, prev becomes the tail; removing the only node leaves the tail null.
        byte *prev = null;
        byte *p = *(byte**)self;
        while (p != node)
        {
            prev = p;
            p = *(byte**)(p + next);
        }

        if (prev == null)
        {
            *(byte**)self = *(byte**)(p + next);
        }
        else
        {
            *(byte**)(prev + next) = *(byte**)(p + next);
        }

        if (*(byte**)((byte*)self + 4) == p)
        {
            *(byte**)((byte*)self + 4) = prev;
        }

        return (prev);
    }

    // Ends every node of a list (next pointer at +next) through its deleting destructor.
    public static unsafe void DeleteNodes(void *self, int next, delegate*<void*, uint, void*> del)
    {
        // next is read before the deleting call frees p. Head, tail and current are left pointing
        // at freed nodes, which is why every ListClear follows this with ListInit.
        byte *p = *(byte**)self;
        while (p != null)
        {
            byte *q = *(byte**)(p + next);
            del(p, 1u);
            p = q;
        }
    }

    /// <summary>
    /// Current must not be null. It steps to its next node, which is null past the tail.
    /// </summary>
    public static unsafe void ListNext(EnemyList *self)
    {
        *(CEnemy**)((byte*)self + 8) = *(CEnemy**)((byte*)*(CEnemy**)((byte*)self + 8) + 1240);
    }

    public static unsafe void ListNext(ShotList *self)
    {
        CShot *cur = *(CShot**)((byte*)self + 8);
        // null when ph removed the head: the next node is then the head
        *(CShot**)((byte*)self + 8) = cur == null ? *(CShot**)self : *(CShot**)((byte*)cur + 560);
    }

    public static unsafe void ListNext(ThingList *self)
    {
        *(CThing**)((byte*)self + 8) = *(CThing**)((byte*)*(CThing**)((byte*)self + 8) + 436);
    }

    public static unsafe void ListNext(PointSpriteList *self)
    {
        *(CPointSprite**)((byte*)self + 8) = *(CPointSprite**)((byte*)*(CPointSprite**)((byte*)self + 8) + 124);
    }

    public static unsafe void ListNext(ItemList *self)
    {
        *(CItem**)((byte*)self + 8) = *(CItem**)((byte*)*(CItem**)((byte*)self + 8) + 572);
    }

    public static unsafe void ListAdd(PointSpriteList *self)
    {
        // Each node is allocated at its full size with next as its last four bytes (128 and 124
        // here). Point sprites are prepared by aia; every other kind is prepared by ow as a
        // CMatrix.
        aia((CPointSprite*)AddNode(self, 128u, 124));
    }

    public static unsafe void ListAdd(EfectList *self)
    {
        ow((CMatrix*)AddNode(self, 236u, 232));
    }

    public static unsafe void ListAdd(ShotList *self)
    {
        ow((CMatrix*)AddNode(self, 564u, 560));
    }

    public static unsafe void ListAdd(EnemyList *self)
    {
        ow((CMatrix*)AddNode(self, 1244u, 1240));
    }

    public static unsafe void ListAdd(ThingList *self)
    {
        ow((CMatrix*)AddNode(self, 440u, 436));
    }

    public static unsafe void ListAdd(ItemList *self)
    {
        ow((CMatrix*)AddNode(self, 576u, 572));
    }

    // ListRemove: the node after the removed one becomes current (a loop steps only when it keeps a node).
    public static unsafe void ListRemove(PointSpriteList *self, CPointSprite *node)
    {
        // next is read before the node is deleted, because the node's memory is gone after the
        // deleting call.
        CPointSprite *next = *(CPointSprite**)((byte*)node + 124);
        UnlinkNode(self, node, 124);
        DeletePointSprite(node, 1u);
        *(CPointSprite**)((byte*)self + 8) = next;
    }

    public static unsafe void ListRemove(EnemyList *self, CEnemy *node)
    {
        CEnemy *next = *(CEnemy**)((byte*)node + 1240);
        UnlinkNode(self, node, 1240);
        DeleteEnemy(node, 1u);
        *(CEnemy**)((byte*)self + 8) = next;
    }

    public static unsafe void ListRemove(ItemList *self, CItem *node)
    {
        CItem *next = *(CItem**)((byte*)node + 572);
        UnlinkNode(self, node, 572);
        DeleteItem(node, 1u);
        *(CItem**)((byte*)self + 8) = next;
    }

    // Removes the current shot; the one before it becomes current, so that ListNext lands on the one after.
    public static unsafe void ph(CShots *self)
    {
        // Example: in A, B, C with B current, UnlinkNode returns A, so A becomes current and
        // ListNext moves on to C. Removing the head A leaves current null, and ListNext then takes
        // the new head B. self is read as the shot list itself, so that list must lie at the start
        // of CShots.
        CShot *node = *(CShot**)((byte*)self + 8);
        *(CShot**)((byte*)self + 8) = (CShot*)UnlinkNode(self, node, 560);
        DeleteShot(node, 1u);
    }

    public static unsafe void ListClear(PointSpriteList *self)
    {
        // Each node's deleting destructor gets flags 1, so it frees its own memory, and ListInit
        // then runs on the emptied list.
        DeleteNodes(self, 124, (delegate*<void*, uint, void*>)(delegate*<CPointSprite*, uint, void*>)&DeletePointSprite);
        ListInit(self);
    }

    public static unsafe void ListClear(EfectList *self)
    {
        DeleteNodes(self, 232, (delegate*<void*, uint, void*>)(delegate*<CEfect*, uint, void*>)&DeleteEfect);
        ListInit(self);
    }

    public static unsafe void ListClear(ShotList *self)
    {
        DeleteNodes(self, 560, (delegate*<void*, uint, void*>)(delegate*<CShot*, uint, void*>)&DeleteShot);
        ListInit(self);
    }

    public static unsafe void ListClear(EnemyList *self)
    {
        DeleteNodes(self, 1240, (delegate*<void*, uint, void*>)(delegate*<CEnemy*, uint, void*>)&DeleteEnemy);
        ListInit(self);
    }

    public static unsafe void ListClear(ThingList *self)
    {
        DeleteNodes(self, 436, (delegate*<void*, uint, void*>)(delegate*<CThing*, uint, void*>)&DeleteThing);
        ListInit(self);
    }

    public static unsafe void ListClear(ItemList *self)
    {
        DeleteNodes(self, 572, (delegate*<void*, uint, void*>)(delegate*<CItem*, uint, void*>)&DeleteItem);
        ListInit(self);
    }

    public static unsafe void *DeleteEfect(CEfect *self, uint flags)
    {
        // Bit 0 of flags frees the memory, and self is returned in both cases.
        if ((flags & 1u) != 0u)
        {
            delete(self);
        }

        return (self);
    }

    public static unsafe void *DeletePointSprite(CPointSprite *self, uint flags)
    {
        if ((flags & 1u) != 0u)
        {
            delete(self);
        }

        return (self);
    }

    // CMatrix: +0 the position that ahq applies last, +12 the world matrix.
    public static unsafe void ahg(CMatrix *self, D3DXVECTOR3 Pos)
    {
        *(D3DXVECTOR3*)self = Pos;
    }

    public static unsafe void ahj(CMatrix *self, int Angle)
    {
        D3DXMATRIX m;
        // Degrees become radians before the rotation is built, so 90 gives pi/2. The result is
        // then handed to og with the matrix at +12.
        D3DXMatrixRotationY(&m, Angle * (float)Math.PI / 180f);
        og((D3DXMATRIX*)((byte*)self + 12), &m);
    }

    public static unsafe void ahl(CMatrix *self, int Angle)
    {
        D3DXMATRIX m;
        D3DXMatrixRotationX(&m, Angle * (float)Math.PI / 180f);
        og((D3DXMATRIX*)((byte*)self + 12), &m);
    }

    public static unsafe void ahn(CMatrix *self, int Angle)
    {
        D3DXMATRIX m;
        D3DXMatrixRotationZ(&m, Angle * (float)Math.PI / 180f);
        og((D3DXMATRIX*)((byte*)self + 12), &m);
    }

    public static unsafe void ahq(CMatrix *self)
    {
        D3DXMATRIX m;
        // The translation is built from the position at +0, which ahg sets.
        D3DXMatrixTranslation(&m, *(float*)self, *(float*)((byte*)self + 4), *(float*)((byte*)self + 8));
        og((D3DXMATRIX*)((byte*)self + 12), &m);
    }

    // The world matrix of an object from its angle (+88) and position (+76), and its box placed by it.
    public static unsafe void PlaceObject(CObject *self)
    {
        // The steps run in a fixed order. ahf runs first, then the turn about y by the angle at
        // +88, then the position copied to +0 and its translation. Last, the box at +108 is placed
        // with the finished matrix at +12.
        ahf((CMatrix*)self);
        ahj((CMatrix*)self, *(int*)((byte*)self + 88));
        ahg((CMatrix*)self, *(D3DXVECTOR3*)((byte*)self + 76));
        ahq((CMatrix*)self);
        ahw((COBB*)((byte*)self + 108), *(D3DXMATRIX*)((byte*)self + 12));
    }

    /// <summary>
    /// Returns a copy of the position at +76. The returned pointer is result, so calls can nest, as
    /// in rm.
    /// </summary>
    public static unsafe D3DXVECTOR3 *ne(CObject *self, D3DXVECTOR3 *result)
    {
        *result = *(D3DXVECTOR3*)((byte*)self + 76);
        return (result);
    }

    public static unsafe void to(CObject *self, D3DXVECTOR3 Pos)
    {
        *(D3DXVECTOR3*)((byte*)self + 76) = Pos;
    }

    // An object's half size (+96, read by rj) and its box from the corners of its model.
    public static unsafe void SetObjectBox(CObject *self, D3DXVECTOR3 *Min, D3DXVECTOR3 *Max)
    {
        // Min and Max are model-space corners, and the box keeps them as they are until a later
        // ahw places it with a matrix.
        my(Max, (D3DXVECTOR3*)((byte*)self + 96), Min);
        ov((D3DXVECTOR3*)((byte*)self + 96), 0.5f);
        SetBoxCorners((COBB*)((byte*)self + 108), Min, Max);
    }

    // COBB: the BBOX at 0 (centre @0, matrix @12, model corners @76 and @88, axes, half lengths).
    public static unsafe void SetBoxCorners(COBB *self, D3DXVECTOR3 *Min, D3DXVECTOR3 *Max)
    {
        *(D3DXVECTOR3*)((byte*)self + 76) = *Min;
        *(D3DXVECTOR3*)((byte*)self + 88) = *Max;
    }

    public static unsafe void ahw(COBB *self, D3DXMATRIX Matrix)
    {
        byte *b = (byte*)self;
        D3DXVECTOR3 c;
        // The centre at +0 is c taken through Matrix, and the matrix is kept at +12. Axis i starts
        // as row i of Matrix, and its length is the scale along it, so half length i = (max_i -
        // min_i) / 2 * len. Example: corners -1.5 and 1.5 on x with a row of length 2 give a half
        // length of 3.
        sy((D3DXVECTOR3*)(b + 76), &c, (D3DXVECTOR3*)(b + 88));
        ov(&c, 0.5f);
        D3DXVec3TransformCoord((D3DXVECTOR3*)b, &c, &Matrix);
        *(D3DXMATRIX*)(b + 12) = Matrix;
        for (int i = 0; i < 3; ++i)
        {
            D3DXVECTOR3 *axis = (D3DXVECTOR3*)(b + 112 + i * 12);
            mw(axis, ((float*)&Matrix)[i * 4], ((float*)&Matrix)[i * 4 + 1], ((float*)&Matrix)[i * 4 + 2]);
            float len = D3DXVec3Length(axis);
            rb(axis, len);
            *(float*)(b + 148 + i * 4) = (*(float*)(b + 88 + i * 4) - *(float*)(b + 76 + i * 4)) / 2f * len;
        }
    }

    public static unsafe BBOX *tc(COBB *self, BBOX *result)
    {
        // Copies only the first 232 bytes, the BBOX part; ahx zeroes all 320 bytes of the COBB.
        memcpy(result, self, 232u);
        return (result);
    }

    public static unsafe void ahx(COBB *self)
    {
        memset(self, 0, 320u);
    }

    public static unsafe D3DXVECTOR3 *D3DXVec3Cross(D3DXVECTOR3 *pOut, D3DXVECTOR3 *pV1, D3DXVECTOR3 *pV2)
    {
        float *a = (float*)pV1;
        float *b = (float*)pV2;
        // Example: (1, 0, 0) cross (0, 1, 0) gives (0*0 - 0*1, 0*0 - 1*0, 1*1 - 0*0) = (0, 0, 1).
        return (mw(pOut, a[1] * b[2] - a[2] * b[1], a[2] * b[0] - a[0] * b[2], a[0] * b[1] - a[1] * b[0]));
    }

    // Separating axes: the three of each box and the nine crossings of theirs.
    public static unsafe bool BoxesHit(BBOX *BBoxA, BBOX *BBoxB)
    {
        D3DXVECTOR3 d;
        D3DXVECTOR3 axis;
        // d is built from the two centres at +0, and each test reads axes from +112. The first
        // axis that CompareLength rejects separates the boxes and ends the test with false; true
        // needs all fifteen tests to pass.
        my((D3DXVECTOR3*)BBoxB, &d, (D3DXVECTOR3*)BBoxA);
        for (int i = 0; i < 3; ++i)
        {
            D3DXVECTOR3 *a = (D3DXVECTOR3*)((byte*)BBoxA + 112 + i * 12);
            if (!CompareLength(BBoxA, BBoxB, a, &d) || !CompareLength(BBoxA, BBoxB, (D3DXVECTOR3*)((byte*)BBoxB + 112 + i * 12), &d))
            {
                return (false);
            }

            for (int j = 0; j < 3; ++j)
            {
                if (!CompareLength(BBoxA, BBoxB, D3DXVec3Cross(&axis, a, (D3DXVECTOR3*)((byte*)BBoxB + 112 + j * 12)), &d))
                {
                    return (false);
                }
            }
        }

        return (true);
    }

    // CSword: +432 model, +492 velocity, +520 state (0 orbit, 1 thrown, 2 back, 3 back after a reset),
    // +524 frames flown, +544 frames to fly (aeu), +548 speed, +1644 degrees a frame that afg turns.
    public static unsafe void wn(CSword *self, CXFile *XFile, CTexture *CTex)
    {
        // ow sets up the CMatrix part first. The box takes the model's corners from the CXFile
        // (+16 and +28), and afd runs last with the sword orbiting, at speed 1 and 10 degrees a
        // frame.
        ow((CMatrix*)self);
        *(CXFile**)((byte*)self + 432) = XFile;
        *(CTexture**)((byte*)self + 1636) = CTex;
        SetObjectBox((CObject*)self, (D3DXVECTOR3*)((byte*)XFile + 16), (D3DXVECTOR3*)((byte*)XFile + 28));
        *(float*)((byte*)self + 548) = 1f;
        *(float*)((byte*)self + 1644) = 10f;
        *(int*)((byte*)self + 520) = 0;
        afd(self);
    }

    // Where the sword sits on its ring around the hero (five swords 72 degrees apart) at Angle.
    public static unsafe D3DXVECTOR3 *OrbitPosition(CSword *self, D3DXVECTOR3 *result, int Angle)
    {
        // The index comes from the sword's address: the swords lie 1652 bytes apart from +4 of the
        // CSwords at +448. Example: the second sword, at +4 + 1652, gives i = 1 and sits 72
        // degrees ahead. With Angle 0 that places it 3 * cos 72 ≈ 0.93 along x and 3 * sin 72 ≈
        // 2.85 along z from the hero, 1.5 above.
        int i = (int)(((byte*)self - (byte*)*(CSwords**)((byte*)self + 448) - 4) / 1652);
        double a = (Angle + i * 72) * Math.PI / 180;
        ne(*(CObject**)((byte*)self + 440), result);
        *(float*)result += (float)Math.Cos(a) * 3f;
        *(float*)((byte*)result + 4) += 1.5f;
        *(float*)((byte*)result + 8) += (float)Math.Sin(a) * 3f;
        return (result);
    }

    public static unsafe void aet(CSword *self)
    {
        int *state = (int*)((byte*)self + 520);
        D3DXVECTOR3 *pos = (D3DXVECTOR3*)((byte*)self + 76);
        D3DXVECTOR3 d;
        // State 1 applies mx with the velocity at +492 and counts frames; when the count reaches
        // +544 it switches to state 2. States 2 and 3 head for the ring spot at the swords' shared
        // angle (+8276 of CSwords). Once d is no longer than one step of speed, the sword takes
        // state 0 and afd runs again. State 0 is handled in aey.
        if (*state == 1)
        {
            mx(pos, (D3DXVECTOR3*)((byte*)self + 492));
            *(int*)((byte*)self + 524) += 1;
            if (*(int*)((byte*)self + 524) >= *(int*)((byte*)self + 544))
            {
                *state = 2;
            }
        }
        else if (*state == 2 || *state == 3)
        {
            ra(OrbitPosition(self, &d, *(int*)((byte*)*(CSwords**)((byte*)self + 448) + 8276)), pos);
            float len = D3DXVec3Length(&d);
            if (len <= *(float*)((byte*)self + 548))
            {
                *state = 0;
                afd(self);
            }
            else
            {
                mx(pos, rb(&d, len / *(float*)((byte*)self + 548)));
            }
        }
    }

    // Thrown the way the hero faces, blade first; it flies +544 frames, then comes back.
    public static unsafe void aev(CSword *self)
    {
        int angle = tr(*(CObject**)((byte*)self + 440));
        double a = angle * Math.PI / 180;
        float speed = *(float*)((byte*)self + 548);
        // The velocity is (sin a, 0, cos a) times speed, so angle 0 flies along +z and 90 along
        // +x, the same convention rm uses for facing. The rolls reset with Y taken from the hero's
        // angle, the +456 to +464 values that afg works on are zeroed, and the frame count
        // restarts.
        mw((D3DXVECTOR3*)((byte*)self + 492), (float)Math.Sin(a) * speed, 0f, (float)Math.Cos(a) * speed);
        *(int*)((byte*)self + 480) = 0;
        *(int*)((byte*)self + 484) = angle;
        *(int*)((byte*)self + 488) = 0;
        *(int*)((byte*)self + 456) = 0;
        *(int*)((byte*)self + 460) = 0;
        *(int*)((byte*)self + 464) = 0;
        *(int*)((byte*)self + 520) = 1;
        *(int*)((byte*)self + 524) = 0;
        *(sbyte*)((byte*)self + 1641) = 0;
    }

    public static unsafe bool aex(CSword *self)
    {
        // True in states 1, 2 and 3; false only while orbiting.
        return (*(int*)((byte*)self + 520) != 0);
    }

    // Every frame: on the ring while orbiting, turned by afg, matrix from the rolls (+480 X, +484 Y, +488 Z), box placed.
    public static unsafe void aey(CSword *self, int Angle)
    {
        // Only an orbiting sword is put on the ring here; a flying one keeps the position aet gave
        // it. afg runs per axis with the +456 value, the roll at +480 and the +468 value. The
        // matrix then takes the X, Y and Z rolls in that order before the position, and the box
        // follows the matrix.
        if (*(int*)((byte*)self + 520) == 0)
        {
            OrbitPosition(self, (D3DXVECTOR3*)((byte*)self + 76), Angle);
        }

        for (int i = 0; i < 3; ++i)
        {
            afg(self, (int*)((byte*)self + 456 + i * 4), (int*)((byte*)self + 480 + i * 4), *(int*)((byte*)self + 468 + i * 4));
        }

        ahf((CMatrix*)self);
        ahl((CMatrix*)self, *(int*)((byte*)self + 480));
        ahj((CMatrix*)self, *(int*)((byte*)self + 484));
        ahn((CMatrix*)self, *(int*)((byte*)self + 488));
        ahg((CMatrix*)self, *(D3DXVECTOR3*)((byte*)self + 76));
        ahq((CMatrix*)self);
        ahw((COBB*)((byte*)self + 108), *(D3DXMATRIX*)((byte*)self + 12));
    }

    // CEnemy: +468 number, +472 type (20 and up a boss, twice the size), +476 HP, +480 Atk, +484 Def,
    // +488 speed, +492 points; attack i: length +516, start +524, counter +1172 (cycle of start + length),
    // 0 a blow (box +532 in front), 1 a shot from the hand (box +852 at the "Hand" frame);
    // +1236 frames since the last damage (reeling while xj).
    public static unsafe void rl(CEnemy *self, CSkinXFile *XFile, int EnemyType, int Number, D3DXVECTOR3 Pos)
    {
        // Stats grow with the type. Type 3 gives HP 160, Atk 32, Def 19, speed 0.08, points 40 and
        // attack 1 starting at 135. A boss of type 20 gets s = 2 but a speed of 0.05, since speed
        // uses type % 5. Attack 0 lasts 20 frames after a start of 80, and attack 1 lasts 10.
        byte *e = (byte*)self;
        float s = EnemyType >= 20 ? 2f : 1f;
        D3DXVECTOR3 min;
        D3DXVECTOR3 max;
        // ry runs on the object at +444 before SetSkinMesh gives it its own controller from XFile.
        ry((CSkinObject*)(e + 444));
        SetSkinMesh((CSkinObject*)(e + 444), XFile);
        to((CObject*)self, Pos);
        tq((CObject*)self, *(float*)((byte*)&Pos + 4));
        *(int*)(e + 468) = Number;
        *(int*)(e + 472) = EnemyType;
        *(int*)(e + 476) = 100 + EnemyType * 20;
        *(int*)(e + 480) = 20 + EnemyType * 4;
        *(int*)(e + 484) = 10 + EnemyType * 3;
        *(float*)(e + 488) = 0.05f + EnemyType % 5 * 0.01f;
        *(int*)(e + 492) = 10 + EnemyType * 10;
        *(int*)(e + 516) = 20;
        *(int*)(e + 524) = 80;
        *(int*)(e + 520) = 10;
        *(int*)(e + 528) = 150 - EnemyType % 10 * 5;
        *(int*)(e + 1236) = 46;
        // The body box is 3s wide and deep and 3s tall from the feet. The blow box spans z from s
        // to 4s in front. The hand box is a cube of side 2s around the hand frame.
        SetObjectBox((CObject*)self, mw(&min, -1.5f * s, 0f, -1.5f * s), mw(&max, 1.5f * s, 3f * s, 1.5f * s));
        SetBoxCorners((COBB*)(e + 532), mw(&min, -1.5f * s, 0f, s), mw(&max, 1.5f * s, 3f * s, 4f * s));
        SetBoxCorners((COBB*)(e + 852), mw(&min, -s, -s, -s), mw(&max, s, s, s));
    }

    public static unsafe void rm(CEnemy *self, bool bPause)
    {
        byte *e = (byte*)self;
        CObject *hero = *(CObject**)(e + 432);
        D3DXVECTOR3 d;
        D3DXVECTOR3 p;
        D3DXMATRIX hand;
        // A paused enemy changes nothing, not even its damage count.
        if (bPause)
        {
            return;
        }

        *(int*)(e + 1236) += 1;
        nd((CObject*)self);
        // After nd, a reeling enemy (xj) neither turns, moves nor attacks this frame.
        if (xj(self))
        {
            return;
        }

        // Height is dropped first, so facing and distance are measured on the ground. Facing is
        // atan2(dx, dz) in degrees wrapped into 0 to 359: a hero along +x gives 90, along -z gives
        // 180, and along -x gives -90 + 360 = 270.
        ra(ne(hero, &d), (D3DXVECTOR3*)(e + 76));
        *(float*)((byte*)&d + 4) = 0f;
        *(int*)(e + 88) = (int)(atan2(*(float*)&d, *(float*)((byte*)&d + 8)) * 180f / (float)Math.PI + 360f) % 360;
        float len = D3DXVec3Length(&d);
        // The enemy closes in only while it is farther than twice rj; inside that distance it
        // stays where it is.
        if (len > rj((CObject*)self) * 2f)
        {
            mx((D3DXVECTOR3*)(e + 76), rb(&d, len / *(float*)(e + 488)));
        }

        // Each counter runs from 0 to start + length - 1 and then wraps. Attack 0 defaults to 80 +
        // 20 = 100 frames a cycle.
        for (int i = 0; i < 2; ++i)
        {
            int *count = (int*)(e + 1172 + i * 4);
            *count = (*count + 1) % (*(int*)(e + 524 + i * 4) + *(int*)(e + 516 + i * 4));
        }

        // the model's frames are shared by its type: placed by this enemy's matrix, the hand is its own
        rg((CSkinObject*)(e + 444), *(D3DXMATRIX*)(e + 12));
        // The hand box follows the hand frame's combined matrix, which rg has just updated for
        // this enemy.
        ahw((COBB*)(e + 852), *tj((CSkinObject*)(e + 444), &hand, handFrame));
        // Once a cycle of attack 1, one frame past its start (136 for type 3), a shot leaves the
        // hand aimed at the hero.
        if (*(int*)(e + 1176) == *(int*)(e + 528) + 1)
        {
            // level with the hand
            ne(hero, &d);
            *(float*)((byte*)&d + 4) += *(float*)((byte*)ri(self, &p) + 4) - *(float*)(e + 80);
            pl(*(CShots**)(e + 436), *(int*)(e + 472), p, d, 1, *(int*)(e + 480), 1f);
        }
    }

    public static unsafe void ro(CEnemy *self, D3DXVECTOR3 Power)
    {
        mx((D3DXVECTOR3*)((byte*)self + 76), &Power);
    }

    /// <summary>
    /// HP may go below 0 here. The count at +1236, which rm increments each frame, restarts at 0.
    /// </summary>
    public static unsafe void xd(CEnemy *self, int Dam)
    {
        *(int*)((byte*)self + 476) -= Dam;
        *(int*)((byte*)self + 1236) = 0;
    }

    // The hand's position (frame "Hand" of the model, as rm or the last rn placed it).
    public static unsafe D3DXVECTOR3 *ri(CEnemy *self, D3DXVECTOR3 *result)
    {
        // Reads the hand's combined matrix. Its translation row, elements 12 to 14, is the hand's
        // position as of the last rg.
        D3DXMATRIX m;
        tj((CSkinObject*)((byte*)self + 444), &m, handFrame);
        return (mw(result, ((float*)&m)[12], ((float*)&m)[13], ((float*)&m)[14]));
    }

    public static unsafe float nk(CEnemy *self, D3DXVECTOR3 Position)
    {
        D3DXVECTOR3 d;
        return (D3DXVec3Length(my((D3DXVECTOR3*)((byte*)self + 76), &d, &Position)));
    }

    public static unsafe void DestroyEnemy(CEnemy *self)
    {
        // rz runs on the skin object first; then both attack boxes are zeroed.
        rz((CSkinObject*)((byte*)self + 444));
        DestroyObject((CObject*)self);
        ahx((COBB*)((byte*)self + 532));
        ahx((COBB*)((byte*)self + 852));
    }

    // CShot: +432 model, +536 type, +540 Atk (us), +544 frames flown, +548 velocity.
    public static unsafe void pi(CShot *self, CXFile *XFile, int Atk, float Speed, D3DXVECTOR3 Pos, D3DXVECTOR3 EndPos, int ShotType)
    {
        // v, built by my from EndPos and Pos, is normalized and scaled to Speed. The facing is
        // atan2(x, z) of v in degrees, without the wrap rm applies, so a shot along -x faces -90.
        // The box comes from the model and is placed once here.
        byte *s = (byte*)self;
        D3DXVECTOR3 *v = (D3DXVECTOR3*)(s + 548);
        *(CXFile**)(s + 432) = XFile;
        to((CObject*)self, Pos);
        *(int*)(s + 536) = ShotType;
        *(int*)(s + 540) = Atk;
        *(int*)(s + 544) = 0;
        my(&EndPos, v, &Pos);
        *(int*)(s + 88) = (int)(atan2(*(float*)v, *(float*)((byte*)v + 8)) * 180f / (float)Math.PI);
        ov(D3DXVec3Normalize(v, v), Speed);
        SetObjectBox((CObject*)self, (D3DXVECTOR3*)((byte*)XFile + 16), (D3DXVECTOR3*)((byte*)XFile + 28));
        PlaceObject((CObject*)self);
    }

    public static unsafe void pj(CShot *self)
    {
        // The shot is placed again from its angle and position on every draw, before its model is
        // drawn with that matrix.
        PlaceObject((CObject*)self);
        DrawMesh(*(CXFile**)((byte*)self + 432), (D3DXMATRIX*)((byte*)self + 12));
    }

    // CEfect: a CMatrix, +76 position, +88 texture, +92 frames that om waits, +96 frames waited,
    // +116 alpha, +120 its fall a frame, +124 colour, +136 the camera-facing matrix (tt), +200 type,
    // +204 drawn facing the camera, +208 scale, +220 rotation in degrees, +232 next.
    public static unsafe void oj(CEfect *self, CTexture *Tex, int MaxW, int MaxH, int W, int H, int WAni, int HAni, D3DXVECTOR3 Pos, int Type, bool b)
    {
        // The frame count to wait is that of the sheet, WAni * HAni, so a 4 by 2 sheet gives 8; ok
        // alone would leave it at 1.
        ok(self, Tex, MaxW, MaxH, 0, 0, W, H, Pos, Type, b);
        *(int*)((byte*)self + 92) = WAni * HAni;
    }

    public static unsafe void ok(CEfect *self, CTexture *Tex, int MaxW, int MaxH, int W1, int H1, int W2, int H2, D3DXVECTOR3 Pos, int Type, bool b)
    {
        // The scale starts at 1 on each axis, the rotation at 0 and the camera matrix at identity.
        // The frame counters start at 1 to wait and 0 waited.
        byte *e = (byte*)self;
        *(D3DXVECTOR3*)(e + 76) = Pos;
        *(CTexture**)(e + 88) = Tex;
        *(int*)(e + 92) = 1;
        *(int*)(e + 96) = 0;
        tv(self, 255, 0);
        tw(self, 255, 255, 255);
        D3DXMatrixIdentity((D3DXMATRIX*)(e + 136));
        *(int*)(e + 200) = Type;
        *(bool*)(e + 204) = b;
        mw((D3DXVECTOR3*)(e + 208), 1f, 1f, 1f);
        mw((D3DXVECTOR3*)(e + 220), 0f, 0f, 0f);
    }

    public static unsafe void ol(CEfect *self)
    {
        byte *e = (byte*)self;
        float *r = (float*)(e + 220);
        D3DXMATRIX m;
        // World = scaling x rotation x, when +204 is set, the camera-facing matrix, followed by
        // the position from +76. The rotation takes yaw from the y angle at +224, pitch from x at
        // +220 and roll from z at +228.
        D3DXMatrixScaling((D3DXMATRIX*)(e + 12), *(float*)(e + 208), *(float*)(e + 212), *(float*)(e + 216));
        D3DXMatrixRotationYawPitchRoll(&m, r[1] * (float)Math.PI / 180f, r[0] * (float)Math.PI / 180f, r[2] * (float)Math.PI / 180f);
        og((D3DXMATRIX*)(e + 12), &m);
        if (*(bool*)(e + 204))
        {
            og((D3DXMATRIX*)(e + 12), (D3DXMATRIX*)(e + 136));
        }

        ahg((CMatrix*)self, *(D3DXVECTOR3*)(e + 76));
        ahq((CMatrix*)self);
        // Alpha at +116 and the ints at +124, +128 and +132 are packed into ARGB, so 128, 255,
        // 255, 255 gives 0x80ffffff. Each must stay within 0 to 255, or its bits spill into the
        // next byte.
        DrawQuad(*(CTexture**)(e + 88), (D3DXMATRIX*)(e + 12), (uint)(*(int*)(e + 116) << 24 | *(int*)(e + 124) << 16 | *(int*)(e + 128) << 8 | *(int*)(e + 132)));
    }

    public static unsafe void tt(CEfect *self, D3DXMATRIX Mat)
    {
        *(D3DXMATRIX*)((byte*)self + 136) = Mat;
    }

    // A frame of growth: each axis of the scale grows by Spd / 100 up to MaxScale.
    public static unsafe void tu(CEfect *self, int Spd, D3DXVECTOR3 MaxScale)
    {
        // Example: Spd 5 adds 0.05 a frame, so a scale of 1 reaches a limit of 2 after 20 frames.
        // A limit below the current scale pulls it down at once.
        for (int i = 0; i < 3; ++i)
        {
            float *sc = (float*)((byte*)self + 208 + i * 4);
            *sc = Math.Min(*sc + Spd / 100f, ((float*)&MaxScale)[i]);
        }
    }

    // A frame of turning by Rotate degrees.
    public static unsafe void tx(CEfect *self, D3DXVECTOR3 Rotate)
    {
        mx((D3DXVECTOR3*)((byte*)self + 220), &Rotate);
    }

    // CItem: +432 texture (a status item, a quad) or +436 model (a sword item), +548 number.
    public static unsafe void oq(CItem *self, CTexture *Tex, D3DXVECTOR3 Pos, int Num)
    {
        *(CTexture**)((byte*)self + 432) = Tex;
        to((CObject*)self, Pos);
        *(int*)((byte*)self + 548) = Num;
    }

    /// <summary>
    /// Only model items get a box, taken from the model's corners; the texture overload leaves the
    /// box unset.
    /// </summary>
    public static unsafe void oq(CItem *self, CXFile *cx, D3DXVECTOR3 Pos, int Num)
    {
        *(CXFile**)((byte*)self + 436) = cx;
        to((CObject*)self, Pos);
        *(int*)((byte*)self + 548) = Num;
        SetObjectBox((CObject*)self, (D3DXVECTOR3*)((byte*)cx + 16), (D3DXVECTOR3*)((byte*)cx + 28));
    }

    public static unsafe void os(CItem *self, D3DXMATRIX Bill)
    {
        // A texture item is drawn through Bill plus its position. A model item is placed from its
        // angle and drawn as a mesh.
        if (*(CTexture**)((byte*)self + 432) != null)
        {
            *(D3DXMATRIX*)((byte*)self + 12) = Bill;
            ahg((CMatrix*)self, *(D3DXVECTOR3*)((byte*)self + 76));
            ahq((CMatrix*)self);
            DrawQuad(*(CTexture**)((byte*)self + 432), (D3DXMATRIX*)((byte*)self + 12), 0xffffffffu);
        }
        else
        {
            PlaceObject((CObject*)self);
            DrawMesh(*(CXFile**)((byte*)self + 436), (D3DXMATRIX*)((byte*)self + 12));
        }
    }

    public static unsafe D3DXVECTOR3 *yn(CItem *self, D3DXVECTOR3 *result)
    {
        return (ne((CObject*)self, result));
    }

    // CThing: +432 its texture (set by the scene), +436 next.
    public static unsafe void qb(CThing *self, D3DXVECTOR3 Pos)
    {
        to((CObject*)self, Pos);
    }

    /// <summary>
    /// Bill replaces the whole matrix, and the position is then applied to it.
    /// </summary>
    public static unsafe void qc(CThing *self, D3DXMATRIX Bill)
    {
        *(D3DXMATRIX*)((byte*)self + 12) = Bill;
        ahg((CMatrix*)self, *(D3DXVECTOR3*)((byte*)self + 76));
        ahq((CMatrix*)self);
        DrawQuad(*(CTexture**)((byte*)self + 432), (D3DXMATRIX*)((byte*)self + 12), 0xffffffffu);
    }

    // CPointSprite: +76 position and +88 colour (Point), +92 texture, +96 end, +108 size, +112 speed.
    public static unsafe void aib(CPointSprite *self, CTexture *lpTex, D3DXVECTOR3 Position, D3DXVECTOR3 EndPos, float Size, float Speed)
    {
        *(D3DXVECTOR3*)((byte*)self + 76) = Position;
        *(CTexture**)((byte*)self + 92) = lpTex;
        *(D3DXVECTOR3*)((byte*)self + 96) = EndPos;
        *(float*)((byte*)self + 108) = Size;
        *(float*)((byte*)self + 112) = Speed;
    }

    /// <summary>
    /// The matrix scales every axis by size before the position is applied, and the quad is drawn
    /// with the colour at +88.
    /// </summary>
    public static unsafe void aic(CPointSprite *self)
    {
        float size = *(float*)((byte*)self + 108);
        D3DXMatrixScaling((D3DXMATRIX*)((byte*)self + 12), size, size, size);
        ahg((CMatrix*)self, *(D3DXVECTOR3*)((byte*)self + 76));
        ahq((CMatrix*)self);
        DrawQuad(*(CTexture**)((byte*)self + 92), (D3DXMATRIX*)((byte*)self + 12), *(uint*)((byte*)self + 88));
    }

    // A frame towards the end; true once there.
    public static unsafe bool aid(CPointSprite *self)
    {
        // When the end is within one step, the sprite lands exactly on it instead of passing it.
        // Otherwise mx and rb move it along d.
        D3DXVECTOR3 *pos = (D3DXVECTOR3*)((byte*)self + 76);
        float speed = *(float*)((byte*)self + 112);
        D3DXVECTOR3 d;
        float len = D3DXVec3Length(my((D3DXVECTOR3*)((byte*)self + 96), &d, pos));
        if (len <= speed)
        {
            *pos = *(D3DXVECTOR3*)((byte*)self + 96);
            return (true);
        }

        mx(pos, rb(&d, len / speed));
        return (false);
    }

    // The ground under a point: a ray down onto the two triangles of its chip (chip (i, j) spans
    // x from j * 8, z from i * 8; corner heights in the grid of 32 a row at +304).
    public static unsafe float py(CStage *self, D3DXVECTOR3 Pos)
    {
        // Example: Pos (20, y, 13) gives j = 2 and i = 1, so the corners are (16, h[34], 8), (24,
        // h[35], 8), (16, h[66], 16) and (24, h[67], 16). The ray starts at height 1000 and goes
        // down, and the second triangle is tried only when the first misses. The ground height is
        // 1000 minus the hit distance.
        float *h = (float*)((byte*)self + 304);
        float x = *(float*)&Pos;
        float z = *(float*)((byte*)&Pos + 8);
        int j = (int)(x / 8f);
        int i = (int)(z / 8f);
        D3DXVECTOR3 *v = stackalloc D3DXVECTOR3[4];
        D3DXVECTOR3 o;
        D3DXVECTOR3 down;
        float u;
        float w;
        float dist = 1000f;
        for (int k = 0; k < 4; ++k)
        {
            mw(v + k, (j + k % 2) * 8f, h[(i + k / 2) * 32 + j + k % 2], (i + k / 2) * 8f);
        }

        mw(&o, x, 1000f, z);
        mw(&down, 0f, -1f, 0f);
        if (D3DXIntersectTri(v, v + 1, v + 2, &o, &down, &u, &w, &dist) == 0)
        {
            D3DXIntersectTri(v + 3, v + 2, v + 1, &o, &down, &u, &w, &dist);
        }

        return (1000f - dist);
    }

    /// <summary>
    /// Each scene destructor hands its scene to the matching Release function.
    /// </summary>
    public static unsafe void DestroyGameScene(CGameScene *self)
    {
        ReleaseGameScene(self);
    }

    public static unsafe void DestroyStageEditScene(CStageEditScene *self)
    {
        ReleaseStageEditScene(self);
    }

    public static unsafe void DestroyStageSelectScene(CStageSelectScene *self)
    {
        ReleaseStageSelectScene(self);
    }

    public static unsafe void DestroyStoryScene(CStoryScene *self)
    {
        ReleaseStoryScene(self);
    }

    public static unsafe void DestroyTitleScene(CTitleScene *self)
    {
        ReleaseTitleScene(self);
    }

    public static unsafe void DestroyEndingScene(CEndingScene *self)
    {
        ReleaseEndingScene(self);
    }
}
